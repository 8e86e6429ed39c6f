/*
 * Builds the install screens for the branding-removal pack. The starting screen is a two-price
 * view fed by two payment dictionaries and its own analytics collector, while the waiting and
 * key-entry screens come unchanged from PremiumPackInstallViewModelsFactory. It chains to the
 * base's five-argument constructor, so the base's single default and card payment fields stay
 * unassigned and the dictionaries are used instead.
 */
using System.Collections.Generic;
using DravotoCommonTools;
using Common.Services;
using GAnalytics;
using Common.Tools;
using Common.ViewModels;

using VideoDownloader.Views.Packs.Install;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;

namespace VideoDownloader.ViewModels.Packs.Install
{
    public class FvdRemoveBrandingPackPackInstallViewModelsFactory : PremiumPackInstallViewModelsFactory
    {
        private readonly AnalyticsCollectorBase _removeBrandAnalyticsCollector;
        /// <summary>
        /// Payment handlers keyed by an int and passed as they are to the starting view model; this
        /// factory never reads or changes the entries.
        /// </summary>
        private readonly Dictionary<int, IWebPayment> _paypalPaymentContainer;
        private readonly Dictionary<int, IWebPayment> _fastspringPaymentContainer;

        public FvdRemoveBrandingPackPackInstallViewModelsFactory(ActivationViewModelBase activationViewModel, System.Action<ViewModelBase> changeViewModel, GAnalytics.GAnalytics.IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, IProcessStarter processStarter, AnalyticsCollectorBase bannedKeysAnalyticsCollector, AnalyticsCollectorBase removeBrandAnalyticsCollector, Dictionary<int, IWebPayment> paypalPaymentContainer, Dictionary<int, IWebPayment> fastspringPaymentContainer) : base(activationViewModel, changeViewModel, googleAnalyticsCategorizedCollector, processStarter, bannedKeysAnalyticsCollector)
        {
            _removeBrandAnalyticsCollector = removeBrandAnalyticsCollector;
            _paypalPaymentContainer = paypalPaymentContainer;
            _fastspringPaymentContainer = fastspringPaymentContainer;
        }

        public override ViewModelBase CreateStartingViewModel()
        {
            // The country is read from GeoIpCountryGetter each time this screen is built, not
            // cached by the factory.
            return new InstallTwoPricesRemoveBrandingStartingViewModel(this, _changeViewModel, GeoIpCountryGetter.Instance.CurrentCountry, _paypalPaymentContainer, _fastspringPaymentContainer, _removeBrandAnalyticsCollector) { Title = DorteTra.WndNameInstallRemoveBranding };
        }
    }
}
