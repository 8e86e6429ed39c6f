/*
 * Runs the command of whichever of the Play or Pause buttons is visible when the item is
 * double-clicked with the left mouse button.
 */
namespace VideoDownloader.CustomControls
{
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class ConvertingTrackListBoxItem : UserControl
    {
        public ConvertingTrackListBoxItem()
        {
            InitializeComponent();
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left )
            {
                this.ExecuteActiveButtonCommand();
            }
        }

        /// <summary>
        /// Play is checked first, so if both buttons are visible only Play runs. If neither is
        /// visible, nothing happens.
        /// </summary>
        private void ExecuteActiveButtonCommand()
        {
            if (this.PlayButton.Visibility == System.Windows.Visibility.Visible)
            {
                this.PlayButton.Command.Execute(null);
            }
            else
                if (this.PauseButton.Visibility == System.Windows.Visibility.Visible)
                {
                    this.PauseButton.Command.Execute(null);
                }
        }
    }
}
