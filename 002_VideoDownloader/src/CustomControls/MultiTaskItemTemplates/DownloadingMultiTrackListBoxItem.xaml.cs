/*
 * Code-behind for a list item UserControl whose content is defined entirely in XAML and loaded by
 * the constructor.
 */
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VideoDownloader.CustomControls.MultiTaskItemTemplates
{
    public partial class DownloadingMultiTrackListBoxItem: UserControl
    {
        public DownloadingMultiTrackListBoxItem()
        {
            this.InitializeComponent();
        }
    }
}
