/*
 * Pack factory that wraps whatever pack the supplied callback returns inside a
 * GiraffeDiscountPackAdapter. The constructor only stores its arguments. Every CreatePack call
 * fetches the wrapped pack and a new payment activation view model. Both go to the adapter
 * together with the stored feature, payment, resource, price and options dependencies.
 */
using System;
using Common;
using Common.Features;
using Common.Models;
using Common.Models.Packs;
using Common.Monetization;
using Common.Services;
using Common.Tools;
using RalsaBex;
using GAnalytics;
using VideoDownloader.Monetization.Packs;
using VideoDownloader.ViewModels.Packs.Install;
using VideoDownloader.Tools;

namespace VideoDownloader.Models.Packs
{
    public class GiraffeAdaptedPackFactory : IPackFactory
    {
        /// <summary>
        /// Handed to the adapter, which checks it at install time to decide whether its own install
        /// flow runs after the wrapped pack installs.
        /// </summary>
        private readonly IBusinessFeature _featureOfAdaptingPack;

        private readonly Func<IPack> _getWrappingPackInstance;
        private readonly IPaymentActicationViewModelFactory _paymentActicationViewModelFactory;
        private readonly IPaymentFactory _paymentFactory;
        private readonly string _enterKeyViewTitle;
        private readonly IGiraffePackResourcesProvider _resourceProvider;
        private readonly IDiscountPackProvider _packPricesProvider;
        private readonly IOptions _options;
        private readonly ApplicationSettings _applicationSettings;

        public GiraffeAdaptedPackFactory(IBusinessFeature featureOfAdaptingPack, 
            Func<IPack> getWrappingPackInstance, 
            IPaymentActicationViewModelFactory paymentActicationViewModelFactory, 
            IPaymentFactory paymentFactory,
            string enterKeyViewTitle, 
            IGiraffePackResourcesProvider resourceProvider, 
            IDiscountPackProvider packPricesProvider,
            IOptions options,
            ApplicationSettings applicationSettings)
        {
            _featureOfAdaptingPack = featureOfAdaptingPack;

            _getWrappingPackInstance = getWrappingPackInstance;
            _paymentActicationViewModelFactory = paymentActicationViewModelFactory;
            _paymentFactory = paymentFactory;
            _enterKeyViewTitle = enterKeyViewTitle;
            _resourceProvider = resourceProvider;
            _packPricesProvider = packPricesProvider;
            _options = options;
            _applicationSettings = applicationSettings;
        }

        public IPack CreatePack()
        {
            // Invoked here rather than in the constructor, so the callback only runs when a pack
            // is actually requested.
            var wrappingPack = _getWrappingPackInstance.Invoke();
            var packActivationViewModel = _paymentActicationViewModelFactory.CreateViewModel();

            // A new DefaultProcessStarter is created for each pack, and the analytics collector is
            // obtained from PacksBansGAnalyticsCollector.Get with the application settings on
            // every call.
            return new GiraffeDiscountPackAdapter(_featureOfAdaptingPack,
                wrappingPack,
                packActivationViewModel,
                new DefaultProcessStarter(), 
                _paymentFactory,
                PacksBansGAnalyticsCollector.Get(_applicationSettings), 
                _enterKeyViewTitle,
                _resourceProvider,
                _packPricesProvider,
                _options);
        }
    }
}
