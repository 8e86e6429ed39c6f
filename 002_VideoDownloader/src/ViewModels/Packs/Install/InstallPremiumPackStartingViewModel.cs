/*
 * Drives the first screen of the premium pack purchase. It reports that the purchase form was
 * shown and exposes the offline pack price for binding. It also gives the base class PayPal and
 * card web payments and the click events that go with them.
 */
using System;
using GAnalytics;
using GAnalytics.GAnalytics;
using Common.Monetization;
using Common.Services;
using VideoDownloader.Models.DaoLayer;
using VideoDownloader.ViewModels.ConvertPackActivationViewModels;
using VideoDownloader.ViewModels.Packs.Factories;

namespace VideoDownloader.ViewModels.Packs.Install
{
    public class InstallPremiumPackStartingViewModel : InstallPackStartingViewModel
    {
        private readonly IGAnalyticsCategorizedCollector _googleAnalyticsCategorizedCollector;
        private readonly IPaymentFactory _paymentFactory;

        public InstallPremiumPackStartingViewModel(IPackInstallViewModelsFactory viewModelFactory,
            Action<Common.ViewModels.ViewModelBase> changeViewModel,
            IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector,
            IPaymentFactory paymentFactory,
            ISingleOfflinePriceProvider premiumPackSingleOfflinePriceProvider)
            : base(viewModelFactory, changeViewModel)
        {
            _googleAnalyticsCategorizedCollector = googleAnalyticsCategorizedCollector;
            _paymentFactory = paymentFactory;
            // Sent from the constructor, so each new instance of this screen logs one
            // show_purchase_form event.
            googleAnalyticsCategorizedCollector.SendEventHit("show_purchase_form");
            // Read once here; Price has no setter, so later changes in the provider do not reach
            // this screen.
            Price = premiumPackSingleOfflinePriceProvider.GetPackPrice();
        }

        public double Price { get; }

        protected override Common.Tools.IWebPayment GetPayPalPayment()
        {
            return _paymentFactory.GetPayPalPayment();
        }

        /// <summary>
        /// The base class asks for a FastSpring payment, and this screen answers with the factory's
        /// card web payment.
        /// </summary>
        protected override Common.Tools.IWebPayment GetFastSpringPayment()
        {
            return _paymentFactory.GetCardWebPayment();
        }

        protected override void SendActivateStatistics()
        {
            // Sent under the collector's own category, with an action name naming PayPal and the
            // premium pack.
            _googleAnalyticsCategorizedCollector.SendEventHit("clicked_buy_paypal_premium_pack");
        }

        protected override void SendActivateByCardStatistics()
        {
            _googleAnalyticsCategorizedCollector.SendEventHit("clicked_buy_card_premium_pack");
        }

        /// <summary>
        /// Left empty, so inserting a key sends no statistics from this screen.
        /// </summary>
        protected override void SendInsertKeyStatistics()
        {
        }
    }
}
