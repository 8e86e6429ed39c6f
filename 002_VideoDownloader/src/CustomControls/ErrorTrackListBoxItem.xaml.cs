/*
 * A list item for a failed track whose left double-click runs the same command as its retry
 * button.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoDownloader.CustomControls
{
    public partial class ErrorTrackListBoxItem : UserControl
    {
        public ErrorTrackListBoxItem()
        {
            InitializeComponent();
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;
            // The command is run directly with a null parameter, so CanExecute is not consulted
            // and RetryBtn must have a Command bound.
            RetryBtn.Command.Execute(null);
        }
    }
}
