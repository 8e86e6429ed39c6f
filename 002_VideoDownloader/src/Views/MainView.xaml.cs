using System;
using System.ComponentModel;
using System.Windows;
using Common;
using Common.Mediator;
using Common.Tools;
using VideoDownloader.Services;
using VideoDownloader.ViewModels;
using ViewModelMessage = RalsaBex.ViewModelMessage;

namespace VideoDownloader.Views
{
    /// <summary>
    /// The main window; Current is the one that is open, the owner of the program's dialogs.
    /// </summary>
    public partial class MainView : Window
    {
        public static MainView Current;
        private HistoryView _history;
        private bool _isClosing;

        public MainView(ApplicationSettings applicationSettings)
        {
            InitializeComponent();
            Current = this;
            DataContextChanged += (sender, args) =>
            {
                Main.DownloadEnded += (title, type, file, isLast) => Dispatcher.BeginInvoke(new Action(() => PopupMessageQueueService.AddMessage(title, type, file, isLast)));
                Main.LoginRequested += login => Dispatcher.BeginInvoke(new Action(() => ShowLogin(login)));
            };
            Mediator<ViewModelMessage>.Instance.Register(args => Dispatcher.BeginInvoke(new Action(() => Activate())), ViewModelMessage.MainWindowActivateRequested);
        }

        private MainViewModel Main => (MainViewModel)DataContext;

        private void Options_Click(object sender, RoutedEventArgs e)
        {
            var options = new Options { Owner = this };
            options.DataContext = Main.CreateOptionsViewModel(options.Close);
            options.ShowDialog();
        }

        private void History_Click(object sender, RoutedEventArgs e)
        {
            if (_history == null)
            {
                _history = new HistoryView { Owner = this, DataContext = Main.CreateHistoryViewModel() };
            }
            _history.Show();
        }

        /// <summary>
        /// The view model reaches its window through the registry to close it after a login.
        /// </summary>
        private void ShowLogin(LoginViewModel login)
        {
            var view = new LoginView { Owner = this, DataContext = login };
            ViewRegistry.Instance.Register(login, view);
            view.ShowDialog();
            ViewRegistry.Instance.Unregister(login);
        }

        /// <summary>
        /// The program ends once the main view model has kept the downloads and made its exit offer.
        /// </summary>
        private void MainView_Closing(object sender, CancelEventArgs e)
        {
            if (_isClosing) return;
            _isClosing = true;
            e.Cancel = true;
            PopupMessageQueueService.QuickCloseAll();
            Main.Close(() => Application.Current.Shutdown());
        }
    }
}
