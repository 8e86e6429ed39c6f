using System.Windows;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Views
{
    /// <summary>
    /// The modal that locks or unlocks the adult sites with the master password.
    /// </summary>
    public partial class LockAdultSitesView : Window
    {
        public LockAdultSitesView()
        {
            InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            var viewModel = (LockAdultSitesViewModel)DataContext;
            viewModel.Password = passwordBox.Password;
            if (viewModel.IsAccepted) DialogResult = true;
        }
    }
}
