/*
 * Builds the first screen of the premium conversion pack install flow. It wires the inherited
 * navigation callback, analytics collector and single offline price provider, plus its own payment
 * factory reference, into InstallPremiumConversionPackStartingViewModel.
 */
using System;
using Common.Monetization;
using Common.Tools;
using Common.ViewModels;
using RalsaBex;
using GAnalytics;
using GAnalytics.GAnalytics;
using Monetization.Payments;
using VideoDownloader.ViewModels.Packs.Install;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;

namespace VideoDownloader.ViewModels.Packs.Factories
{
    public class PremiumConversionPackInstallViewModelsFactory : PremiumPackInstallViewModelsFactory
    {
        /// <summary>
        /// The same instance that is passed to the base constructor; it is read only when the
        /// starting view model is created.
        /// </summary>
        private readonly IPaymentFactory _paymentFactory;

        public PremiumConversionPackInstallViewModelsFactory(ActivationViewModelBase activationViewModel,
            Action<ViewModelBase> changeViewModel,
            IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector,
            IProcessStarter processStarter,
            AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            IPaymentFactory paymentFactory,
            ISinglePriceProvider premiumPackSingleOfflinePriceProvider,
            IOptions options)
            : base(activationViewModel, changeViewModel, googleAnalyticsCategorizedCollector, processStarter, bannedKeysAnalyticsCollector, paymentFactory, options, premiumPackSingleOfflinePriceProvider)
        {
            _paymentFactory = paymentFactory;
        }

        public override ViewModelBase CreateStartingViewModel()
        {
            // Each call builds a new view model, which reads the pack price at construction, so
            // every call picks up the provider's current price.
            return new InstallPremiumConversionPackStartingViewModel(this, _changeViewModel, _googleAnalyticsCategorizedCollector, _paymentFactory, _premiumPackSingleOfflinePriceProvider)
            {
                Title = _commonTitle
            };
        }
    }
}
