/*
 * Loads a list item's XAML and sends left double-clicks anywhere on it to
 * ExecuteActiveButtonCommand, which performs no action.
 */
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoDownloader.CustomControls.ParsingItemTemplates
{
    public partial class OpeningListBoxItem: UserControl
    {
        public OpeningListBoxItem()
        {
            this.InitializeComponent();
        }

        // user actions

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only the left button counts; unlike the multi-track items, there is no grid hit
            // check.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.ExecuteActiveButtonCommand();
            }
        }

        private void ExecuteActiveButtonCommand()
        {
            // nothing because we have nothing to do after cancelling
        }
    }
}
