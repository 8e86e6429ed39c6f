/*
 * Code-behind for a list item UserControl; the constructor only loads its XAML-declared content.
 */
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace VideoDownloader.CustomControls.MultiTaskItemTemplates
{
    public partial class ErrorMultiTrackListBoxItem: UserControl
    {
        public ErrorMultiTrackListBoxItem()
        {
            this.InitializeComponent();
        }
    }
}
