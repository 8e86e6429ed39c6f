/*
 * Runs one of the finished item's two button commands when the item is double-clicked with the
 * left button. Playback is chosen when the play button is enabled and the bound TaskViewModel is a
 * single-video task. Otherwise the open-folder link's command runs. Other mouse buttons do
 * nothing.
 */
using System.Windows.Controls;
using System.Windows.Input;

using VideoDownloader.ViewModels;

namespace VideoDownloader.CustomControls
{
    /// <summary>
    /// Interaction logic for FinishedTrackListBoxItem.xaml
    /// </summary>
    public partial class FinishedTrackListBoxItem : UserControl
    {
        public FinishedTrackListBoxItem()
        {
            InitializeComponent();
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The cast runs only when the play button is enabled, and then DataContext must be
                // a TaskViewModel, or the cast throws InvalidCastException.
                if (PlayFileButton.IsEnabled && ((TaskViewModel)DataContext).IsSingleVideoTask)
                {
                    if (PlayFileButton.Command != null)
                        PlayFileButton.Command.Execute(null);
                }
                else
                {
                    if (openFolderLink.IsEnabled && openFolderLink.Command != null)
                        openFolderLink.Command.Execute(null);

                }
            }
        }
    }
}
