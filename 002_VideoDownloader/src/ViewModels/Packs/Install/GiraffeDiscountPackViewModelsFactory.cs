/*
 * Wires the giraffe discount pack install flow without the premium base factory and without
 * analytics. It keeps the navigation callback, payment factory, resource provider and discount
 * provider for the starting view model. It delegates the enter-key screen to an injected factory,
 * passing itself as the owning factory.
 */
using System;
using Common.Monetization;
using Common.ViewModels;
using VideoDownloader.Tools;
using VideoDownloader.ViewModels.Packs.Factories;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;
using Common.Services;

namespace VideoDownloader.ViewModels.Packs.Install
{
    public class GiraffeDiscountPackViewModelsFactory : IPackInstallViewModelsFactory
    {
        /// <summary>
        /// Forwarded to the starting view model; this factory never invokes it.
        /// </summary>
        private readonly Action<ViewModelBase> _changeViewModel;
        private readonly IGiraffeAdapterEnterKeyViewModelFactory _enterKeyViewModelFactory;
        private readonly IPaymentFactory _paymentFactory;
        private readonly IGiraffePackResourcesProvider _resourceProvider;
        private readonly IDiscountPackProvider _packPricesProvider;

        public GiraffeDiscountPackViewModelsFactory(
            ActivationViewModelBase activationViewModel, 
            Action<ViewModelBase> changeViewModel, 
            IGiraffeAdapterEnterKeyViewModelFactory enterKeyViewModelFactory, 
            IPaymentFactory paymentFactory,
            IGiraffePackResourcesProvider resourceProvider,
            IDiscountPackProvider packPricesProvider)
        {
            ActivationViewModel = activationViewModel;
            _changeViewModel = changeViewModel;
            _enterKeyViewModelFactory = enterKeyViewModelFactory;
            _paymentFactory = paymentFactory;
            _resourceProvider = resourceProvider;
            _packPricesProvider = packPricesProvider;
        }

        /// <summary>
        /// Exposed through IPackInstallViewModelsFactory; it is set once in the constructor and
        /// never replaced.
        /// </summary>
        public ActivationViewModelBase ActivationViewModel { get; }

        public ViewModelBase CreateStartingViewModel()
        {
            return new GiraffeInstallPackStartingViewModel(this, _changeViewModel, _paymentFactory, _resourceProvider, _packPricesProvider);
        }

        public ViewModelBase CreateEnterKeyViewModel()
        {
            // A new enter-key view model is built on each call; nothing is cached here.
            return _enterKeyViewModelFactory.CreateEnterKeyViewModel(this);
        }
    }
}
