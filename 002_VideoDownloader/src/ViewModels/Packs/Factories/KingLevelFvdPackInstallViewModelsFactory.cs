/*
 * Builds the first screen of the King Level pack install flow. All its state lives in the base
 * factory: the constructor only forwards arguments, and CreateStartingViewModel reads the
 * inherited navigation callback, analytics collector and PaymentFactory.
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
    public class KingLevelFvdPackInstallViewModelsFactory : PremiumPackInstallViewModelsFactory
    {
        /// <summary>
        /// The single offline price provider is handed to the base, but the King Level starting
        /// view model never receives it.
        /// </summary>
        public KingLevelFvdPackInstallViewModelsFactory(ActivationViewModelBase activationViewModel,
            Action<ViewModelBase> changeViewModel,
            IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector,
            IProcessStarter processStarter,
            AnalyticsCollectorBase bannedKeysAnalyticsCollector,
            IPaymentFactory paymentFactory,
            ISinglePriceProvider premiumPackSingleOfflinePriceProvider,
            IOptions options)
            : base(activationViewModel, changeViewModel, googleAnalyticsCategorizedCollector, processStarter, bannedKeysAnalyticsCollector, paymentFactory, options, premiumPackSingleOfflinePriceProvider)
        {
        }

        public override ViewModelBase CreateStartingViewModel()
        {
            // The title comes from DorteTra.TitleKingPack instead of the inherited _commonTitle
            // used by the conversion pack factory.
            return new InstallKingLevelPackStartingViewModel(this, _changeViewModel, _googleAnalyticsCategorizedCollector, PaymentFactory)
            {
                Title = DorteTra.TitleKingPack
            };
        }
    }
}
