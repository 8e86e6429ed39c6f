/*
 * Default factory for the premium pack install flow. The constructors store the screen-switching
 * callback, analytics collectors, process starter and payment handlers, and each Create method
 * hands these to a new view model on every call. Every screen built here receives the factory
 * itself and the changeViewModel callback, and gets the shared install title. Subclasses override
 * only CreateStartingViewModel, because the waiting and enter-key methods are not virtual and stay
 * common to all factories.
 */
using System;
using DravotoCommonTools;
using GAnalytics;

using Common.ViewModels;
using Common.Services;
using Common.Tools;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;

namespace VideoDownloader.ViewModels.Packs.Install
{
    
    public class PremiumPackInstallViewModelsFactory : IPackInstallViewModelsFactory
    {
        /// <summary>
        /// Static, so it is read from DorteTra once when the type is first used; the conversion
        /// subclass reuses it for its own starting screen.
        /// </summary>
        protected static readonly String _commonTitle = DorteTra.WndNameInstallPremiumPack;

        private readonly IProcessStarter _processStarter;
        private readonly AnalyticsCollectorBase _bannedKeysAnalyticsCollector;

        private readonly ActivationViewModelBase _activationViewModel;
        protected readonly Action<ViewModelBase> _changeViewModel;

        protected readonly GAnalytics.GAnalytics.IGAnalyticsCategorizedCollector _googleAnalyticsCategorizedCollector;
        /// <summary>
        /// These stay null when only the protected five-argument constructor runs, as in the
        /// remove-branding factory.
        /// </summary>
        protected readonly IWebPayment _webPayment, _cardWebPayment;


        /// <summary>
        /// Runs the protected constructor first through this(...), then adds the two payment
        /// handlers.
        /// </summary>
        public PremiumPackInstallViewModelsFactory(ActivationViewModelBase activationViewModel, Action<ViewModelBase> changeViewModel, GAnalytics.GAnalytics.IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, IProcessStarter processStarter, AnalyticsCollectorBase bannedKeysAnalyticsCollector, IWebPayment defaultWebPayment, IWebPayment cardWebPayment)
            : this(activationViewModel, changeViewModel, googleAnalyticsCategorizedCollector, processStarter, bannedKeysAnalyticsCollector)
        {
            _webPayment = defaultWebPayment;
            _cardWebPayment = cardWebPayment;
        }

        /// <summary>
        /// Sets everything except the payment handlers; being protected, only subclasses can build
        /// a factory without them.
        /// </summary>
        protected PremiumPackInstallViewModelsFactory(ActivationViewModelBase activationViewModel, Action<ViewModelBase> changeViewModel, GAnalytics.GAnalytics.IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, IProcessStarter processStarter, AnalyticsCollectorBase bannedKeysAnalyticsCollector)
        {
            _processStarter = processStarter;
            _bannedKeysAnalyticsCollector = bannedKeysAnalyticsCollector;
            _activationViewModel = activationViewModel;
            _changeViewModel = changeViewModel;
            _googleAnalyticsCategorizedCollector = googleAnalyticsCategorizedCollector;
        }


        public ActivationViewModelBase ActivationViewModel { get { return _activationViewModel; } }

        public virtual ViewModelBase CreateStartingViewModel()
        {
            return new InstallPremiumPackStartingViewModel(this, _changeViewModel, _googleAnalyticsCategorizedCollector, _webPayment, _cardWebPayment, GeoIpCountryGetter.Instance.CurrentCountry) { Title = _commonTitle };
        }

        /// <summary>
        /// Not virtual, so every derived factory produces this same waiting screen.
        /// </summary>
        public ViewModelBase CreateWaitingViewModel()
        {
            return new InstallPremiumPackWaitViewModel(this, _changeViewModel) { Title = _commonTitle };
        }

        public ViewModelBase CreateEnterKeyViewModel()
        {
            // Only the key-entry screen receives the process starter and the banned-keys
            // collector; no other method here uses them.
            return new InstallPackEnterKeyViewModel(this, _changeViewModel, _processStarter, _bannedKeysAnalyticsCollector) { Title = _commonTitle };
        }
    }
}
