using System.Windows;
using Common;

namespace VideoDownloader.Views
{
    /// <summary>
    /// The main window; _MainView is the one that is open, the owner of the program's dialogs.
    /// </summary>
    public partial class MainView : Window
    {
        public static MainView _MainView;

        public MainView(ApplicationSettings applicationSettings)
        {
            InitializeComponent();
            _MainView = this;
        }
    }
}
