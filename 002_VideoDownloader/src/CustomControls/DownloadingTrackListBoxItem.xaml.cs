/*
 * Code-behind for a track list item: a left double-click runs the command of whichever of its Play
 * or Pause buttons is visible at that moment.
 */
namespace VideoDownloader.CustomControls
{
    using System.Windows;
    using System.Windows.Input;

    public partial class DownloadingTrackListBoxItem
    {
        public DownloadingTrackListBoxItem()
        {
            InitializeComponent();
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                ExecuteActiveButtonCommand();
            }
        }

        private void ExecuteActiveButtonCommand()
        {
            // Play is checked first; if neither button is visible, the double-click does nothing.
            if (PlayButton.Visibility == Visibility.Visible)
            {
                PlayButton.Command.Execute(null);
            }
            else if (PauseButton.Visibility == Visibility.Visible)
            {
                PauseButton.Command.Execute(null);
            }
        }
    }
}
