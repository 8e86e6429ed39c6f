using System;
using System.Windows;

namespace VideoDownloader.Views.Packs.Install
{
    /// <summary>
    /// The window of a pack's install screens.
    /// </summary>
    public partial class InstallPackMainView : Window
    {
        public InstallPackMainView()
        {
            InitializeComponent();
        }

        public void CloseWindow(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action(Close));
        }
    }
}
