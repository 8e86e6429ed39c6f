/*
 * Install factory for the premium conversion pack. It keeps both payment handlers through the base
 * constructor and replaces only the starting screen with a conversion-specific view. That view
 * still uses the shared premium-pack title, and the waiting and key-entry screens are inherited.
 */
using DravotoCommonTools;
using GAnalytics;
using Common.ViewModels;
using Common.Tools;
using Common.Services;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;

namespace VideoDownloader.ViewModels.Packs.Install
{
    public class PremiumConversionPackInstallViewModelsFactory : PremiumPackInstallViewModelsFactory
    {
        public PremiumConversionPackInstallViewModelsFactory(ActivationViewModelBase activationViewModel, System.Action<ViewModelBase> changeViewModel, GAnalytics.GAnalytics.IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, IProcessStarter processStarter, AnalyticsCollectorBase bannedKeysAnalyticsCollector, IWebPayment defaultWebPayment, IWebPayment cardWebPayment) : base(activationViewModel, changeViewModel, googleAnalyticsCategorizedCollector, processStarter, bannedKeysAnalyticsCollector, defaultWebPayment, cardWebPayment){ }

        public override ViewModelBase CreateStartingViewModel()
        {
            // Unlike the King-level and remove-branding factories, this one reuses _commonTitle,
            // so its starting window title matches the base flow.
            return new InstallPremiumConversionPackStartingViewModel(this, _changeViewModel, _googleAnalyticsCategorizedCollector, _webPayment, _cardWebPayment, GeoIpCountryGetter.Instance.CurrentCountry) { Title = _commonTitle };
        }
    }
}
