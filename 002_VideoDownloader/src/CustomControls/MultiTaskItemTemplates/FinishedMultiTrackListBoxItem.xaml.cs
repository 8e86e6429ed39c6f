/*
 * Loads a list item UserControl's XAML-defined content and adds no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Mediator;
using RalsaBex;

namespace VideoDownloader.CustomControls.MultiTaskItemTemplates
{
    public partial class FinishedMultiTrackListBoxItem: UserControl
    {
        public FinishedMultiTrackListBoxItem()
        {
            this.InitializeComponent();
        }
    }
}
