/*
 * Pack that wraps another pack and adds a discount-pack install flow on top of it. Installing
 * always runs the wrapped pack first; the adapter's own flow follows only when the supplied
 * feature applies at that moment. That flow gets a factory builder from the base class's
 * InstallInternal. Given a view-model switcher, the builder wires an enter-key view model factory
 * and a GiraffeDiscountPackViewModelsFactory around the shared payment activation view model.
 */
using System;
using Common.Features;
using Common.Models.Packs;
using Common.Monetization;
using Common.Services;
using Common.Tools;
using Common.ViewModels;
using RalsaBex;
using GAnalytics;
using VideoDownloader.Monetization.Packs.Abstract;
using VideoDownloader.ViewModels.Packs.Factories;
using VideoDownloader.ViewModels.Packs.Install;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;
using VideoDownloader.Tools;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Models.Packs {
    public class GiraffeDiscountPackAdapter : BasePack {
        private readonly IBusinessFeature _wrappingPackFeature;
        private readonly IPack _packToWrap;

        /// <summary>
        /// There is one instance per adapter, so every view-model factory built by this adapter
        /// shares the same payment activation view model.
        /// </summary>
        private readonly PaymentActivationViewModel _paymentActivationViewModel;
        private readonly string _enterKeyViewTitle;
        private readonly IGiraffePackResourcesProvider _resourceProvider;
        private readonly IDiscountPackProvider _packPricesProvider;
        private readonly IOptions _options;
        private readonly IProcessStarter _processStarter;
        private readonly AnalyticsCollectorBase _packBanStatisticsCollector;
        private readonly IPaymentFactory _paymentFactory;

        public GiraffeDiscountPackAdapter(IBusinessFeature wrappingPackFeature, 
            IPack packToWrap, 
            PaymentActivationViewModel paymentActivationViewModel, 
            IProcessStarter processStarter,
            IPaymentFactory paymentFactory,
            AnalyticsCollectorBase packBanStatisticsCollector,
            string enterKeyViewTitle, 
            IGiraffePackResourcesProvider resourceProvider, 
            IDiscountPackProvider packPricesProvider,
            IOptions options) {
            _wrappingPackFeature = wrappingPackFeature;
            _packToWrap = packToWrap;

            _paymentActivationViewModel = paymentActivationViewModel;
            _enterKeyViewTitle = enterKeyViewTitle;
            _resourceProvider = resourceProvider;
            _packPricesProvider = packPricesProvider;
            _options = options;
            _processStarter = processStarter;
            _packBanStatisticsCollector = packBanStatisticsCollector;
            _paymentFactory = paymentFactory;
        }

        /// <summary>
        /// The site link comes straight from the wrapped pack, so both report the same page.
        /// </summary>
        public override Uri PackSiteUri {
            get { return _packToWrap.PackSiteUri; }
        }

        protected override Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(string eventSource) {
            // Deferred: nothing is built until the returned function is called with
            // setNextViewModel. Each call builds fresh factories bound to that callback.
            return setNextViewModel => {
                       IGiraffeAdapterEnterKeyViewModelFactory enterKeyViewModelFactory = new GiraffeAdapterEnterKeyViewModelFactory(setNextViewModel, 
                           _processStarter, 
                           _packBanStatisticsCollector, 
                           _options, 
                           _enterKeyViewTitle);
                IPackInstallViewModelsFactory result = new GiraffeDiscountPackViewModelsFactory(_paymentActivationViewModel, setNextViewModel, enterKeyViewModelFactory,
                    _paymentFactory, _resourceProvider, _packPricesProvider);
                           return result;
                       };
        }

        public override void Install(string eventSource, object owner = null) {
            // Runs unconditionally and before the feature check; only eventSource is forwarded,
            // not owner.
            _packToWrap.Install(eventSource);
            
            // Checked on every install, so a change in the feature takes effect without rebuilding
            // the adapter; for example, when the feature is false only the wrapped pack installs.
            if (_wrappingPackFeature.IsApplicable()) {
                InstallInternal(CreateInstallViewModelsFactory(eventSource), owner);
            }
        }
    }
}
