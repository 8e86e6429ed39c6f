/*
 * Code-behind for a list item UserControl; all its layout and bindings are in XAML, and the
 * constructor only loads that markup.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Common.Mediator;
using RalsaBex;
using VideoDownloader.Model;

namespace VideoDownloader.CustomControls.MultiTaskItemTemplates
{
    public partial class ConvertingMultiTrackListBoxItem: UserControl
    {
        public ConvertingMultiTrackListBoxItem()
        {
            this.InitializeComponent();
        }
    }
}
