/*
 * Starting screen for the premium conversion pack. It shows a single price read once at
 * construction. It reports PayPal and card purchase clicks as separate conversion events. Both
 * payment objects are taken from the injected payment factory.
 */
using System;
using Common.Monetization;
using Common.Tools;
using GAnalytics.GAnalytics;
using Monetization.Payments;
using VideoDownloader.ViewModels.Packs.Factories;

namespace VideoDownloader.ViewModels.Packs.Install
{
    public class InstallPremiumConversionPackStartingViewModel : InstallPackStartingViewModel
    {
        private readonly IGAnalyticsCategorizedCollector _googleAnalyticsCategorizedCollector;
        private readonly IPaymentFactory _paymentFactory;

        /// <summary>
        /// A snapshot of ISinglePriceProvider.GetPackPrice taken in the constructor. A later change
        /// in the provider shows only after the factory creates a new view model.
        /// </summary>
        public double Price { get; }

        public InstallPremiumConversionPackStartingViewModel(IPackInstallViewModelsFactory viewModelFactory,
            Action<Common.ViewModels.ViewModelBase> changeViewModel,
            IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, IPaymentFactory paymentFactory,
            ISinglePriceProvider premiumPackSingleOfflinePriceProvider)
            : base(viewModelFactory, changeViewModel)
        {
            _googleAnalyticsCategorizedCollector = googleAnalyticsCategorizedCollector;
            _paymentFactory = paymentFactory;
            Price = premiumPackSingleOfflinePriceProvider.GetPackPrice();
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
            // Sent when the PayPal button is used; the card path sends its own event below.
            _googleAnalyticsCategorizedCollector.SendEventHit("clicked_buy_paypal_conversion");
        }

        protected override void SendActivateByCardStatistics()
        {
            _googleAnalyticsCategorizedCollector.SendEventHit("clicked_buy_card_conversion");
        }
    }
}
