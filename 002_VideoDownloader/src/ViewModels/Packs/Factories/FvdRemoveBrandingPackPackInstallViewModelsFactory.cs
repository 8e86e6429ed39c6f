/*
 * Builds the first screen of the premium pack install flow for the two-price remove-branding
 * offer. Unlike the other pack factories here, it calls the base constructor without a payment
 * factory or a single price provider. It keeps a two-price provider, a two-price payment provider
 * and a sale state machine of its own. It hands these to the starting view model along with itself
 * and the inherited navigation callback.
 */
using System;
using Common.Monetization;
using Common.Tools;
using Common.ViewModels;
using RalsaBex;
using GAnalytics;
using GAnalytics.GAnalytics;
using Monetization.Packs.Downloader;
using Monetization.Payments;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;
using VideoDownloader.Views.Packs.Install;

namespace VideoDownloader.ViewModels.Packs.Factories
{
    public class FvdRemoveBrandingPackPackInstallViewModelsFactory : PremiumPackInstallViewModelsFactory
    {
        /// <summary>
        /// Passed through unchanged to the starting view model; this factory never reads it itself.
        /// </summary>
        private readonly ISaleStateMachine _saleStateMachine;
        private readonly IPackTwoPricesProvider _packPricesProvider;
        private readonly ITwoPricesPaymentProvider _twoPricesPaymentProvider;

        public FvdRemoveBrandingPackPackInstallViewModelsFactory(ActivationViewModelBase activationViewModel,
            Action<ViewModelBase> changeViewModel,
            IProcessStarter processStarter,
            IPackTwoPricesProvider packPricesProvider,
            ITwoPricesPaymentProvider twoPricesPaymentProvider,
            IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector,
            AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            ISaleStateMachine saleStateMachine,
            IOptions options)
            : base(activationViewModel, changeViewModel, googleAnalyticsCategorizedCollector, processStarter, bannedKeysAnalyticsCollector, options)
        {
            _saleStateMachine = saleStateMachine;
            _packPricesProvider = packPricesProvider;
            _twoPricesPaymentProvider = twoPricesPaymentProvider;
        }

        public override ViewModelBase CreateStartingViewModel()
        {
            // The factory passes itself so the starting view model can reach the factory that
            // created it. The title comes from DorteTra.WndNameInstallPremiumPack.
            return new InstallTwoPricesRemoveBrandingStartingViewModel(this, _changeViewModel, _packPricesProvider, _twoPricesPaymentProvider, _saleStateMachine)
            {
                Title = DorteTra.WndNameInstallPremiumPack
            };
        }
    }
}
