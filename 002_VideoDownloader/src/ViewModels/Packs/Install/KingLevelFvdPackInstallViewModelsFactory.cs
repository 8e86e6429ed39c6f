/*
 * Install factory for the King-level pack. It uses the base constructor that stores both the
 * default and card payment handlers, and replaces only the starting screen, which gets its own
 * King-level title. The waiting and key-entry screens are inherited from the base.
 */
using DravotoCommonTools;
using GAnalytics;

using Common.ViewModels;
using Common.Services;
using Common.Tools;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;

namespace VideoDownloader.ViewModels.Packs.Install
{
    public class KingLevelFvdPackInstallViewModelsFactory : PremiumPackInstallViewModelsFactory
    {
        public KingLevelFvdPackInstallViewModelsFactory(ActivationViewModelBase activationViewModel, System.Action<ViewModelBase> changeViewModel, GAnalytics.GAnalytics.IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, IProcessStarter processStarter, AnalyticsCollectorBase bannedKeysAnalyticsCollector, IWebPayment defaultWebPayment, IWebPayment cardWebPayment) : base(activationViewModel, changeViewModel, googleAnalyticsCategorizedCollector, processStarter, bannedKeysAnalyticsCollector, defaultWebPayment, cardWebPayment) { }

        public override ViewModelBase CreateStartingViewModel()
        {
            // The factory itself is handed to the screen, so that screen holds the same object
            // that builds the wait and key-entry views; the country is read at call time.
            return new InstallKingLevelPackStartingViewModel(this, _changeViewModel, _googleAnalyticsCategorizedCollector, _webPayment, _cardWebPayment, GeoIpCountryGetter.Instance.CurrentCountry){ Title = DorteTra.TitleKingPack };
        }
    }
}
