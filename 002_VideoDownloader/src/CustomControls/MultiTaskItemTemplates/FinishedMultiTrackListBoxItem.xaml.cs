using System.Windows;
using System.Windows.Controls;
using Common.Mediator;
using RalsaBex;
using VideoDownloader.ViewModel;
using VideoDownloader.ViewModel.MultiTask;

namespace VideoDownloader.CustomControls.MultiTaskItemTemplates
{
    public partial class FinishedMultiTrackListBoxItem: UserControl
    {
        /// <summary>
        /// Finished single-track view with open-folder and play links; no code-behind action.
        /// </summary>
        public FinishedMultiTrackListBoxItem()
        {
            this.InitializeComponent();
        }
    }
}
