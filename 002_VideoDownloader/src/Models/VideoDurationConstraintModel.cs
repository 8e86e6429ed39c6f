/*
 * Runs the popup shown when a video is over the duration limit. Each user action is reported to
 * the sale state machine as a trigger. Choosing premium closes the popup before a new selling
 * wizard is created and started.
 */
using Common.Models.Packs;
using Common.Services.Interfaces;
using Monetization.Packs.Downloader;
using Monetization.Wizards.Downloader;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Models
{
    public class VideoDurationConstraintModel
    {
        private readonly INavigator _navigator;
        private readonly IPack _premiumPack;
        private readonly ISaleStateMachine _saleStateMachine;
        private readonly IPremiumPackSellingWizardFactory _premiumPackSellingWizardFactory;

        public VideoDurationConstraintModel(INavigator navigator, IPack premiumPack
            , ISaleStateMachine saleStateMachine, IPremiumPackSellingWizardFactory premiumPackSellingWizardFactory)
        {
            _navigator = navigator;
            _premiumPack = premiumPack;
            _saleStateMachine = saleStateMachine;
            _premiumPackSellingWizardFactory = premiumPackSellingWizardFactory;
        }

        public void GetPremiumPack()
        {
            // The steps run in this order: close the popup, record the choice, then start a fresh
            // wizard taken from the factory on each call.
            _navigator.Close(typeof(VideoDurationConstraintPopupViewModel));
            _saleStateMachine.Fire(SaleStateMachine.Trigger.GetPremiumPackFromDurationConstraintPopup);
            _premiumPackSellingWizardFactory.CreateInstance().Start();
        }

        public void HandleViewAppeared()
        {
            // The null-conditional means appearing and closing are ignored when there is no state
            // machine, while GetPremiumPack has no such guard.
            _saleStateMachine?.Fire(SaleStateMachine.Trigger.BeginSell);
        }

        public void CloseWindow()
        {
            _saleStateMachine?.Fire(SaleStateMachine.Trigger.Skip);
        }
    }
}
