/*
 * Starting screen for the King Level pack. It reports each pop-up action (show, PayPal click, card
 * click, close) as a single event hit through the categorized collector. Both payment methods come
 * from the injected payment factory.
 */
using System;
using Common.Monetization;
using Common.Tools;
using GAnalytics.GAnalytics;
using VideoDownloader.ViewModels.Packs.Factories;

namespace VideoDownloader.ViewModels.Packs.Install
{
    /// <summary>
    /// IShowPurchaseFormStatisticsSender lets the caller report the show event separately from the
    /// click events, at a moment the caller chooses.
    /// </summary>
    public class InstallKingLevelPackStartingViewModel : InstallPackStartingViewModel, IShowPurchaseFormStatisticsSender
    {
        private readonly IGAnalyticsCategorizedCollector _googleAnalyticsCategorizedCollector;
        private readonly IPaymentFactory _paymentFactory;

        public InstallKingLevelPackStartingViewModel(IPackInstallViewModelsFactory viewModelFactory,
            Action<Common.ViewModels.ViewModelBase> changeViewModel,
            IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, IPaymentFactory paymentFactory)
            : base(viewModelFactory, changeViewModel)
        {
            _googleAnalyticsCategorizedCollector = googleAnalyticsCategorizedCollector;
            _paymentFactory = paymentFactory;
            // A fixed height for this layout, taller than the giraffe screen's 339.
            WindowHeight = 395;
        }

        protected override IWebPayment GetPayPalPayment()
        {
            return _paymentFactory.GetPayPalPayment();
        }

        protected override IWebPayment GetFastSpringPayment()
        {
            return _paymentFactory.GetCardWebPayment();
        }

        protected override void SendActivateStatistics()
        {
            _googleAnalyticsCategorizedCollector.SendEventHit("exit_popup_clicked_paypal");
        }

        protected override void SendActivateByCardStatistics()
        {
            _googleAnalyticsCategorizedCollector.SendEventHit("exit_popup_clicked_card");
        }

        /// <summary>
        /// Hook from the base close command; it reports the close event.
        /// </summary>
        protected override void AfterCloseCommandExecute()
        {
            _googleAnalyticsCategorizedCollector.SendEventHit("exit_popup_closed");
        }

        public void SendShowPurchaseFormStatistics()
        {
            _googleAnalyticsCategorizedCollector.SendEventHit("exit_popup_show");
        }
    }
}
