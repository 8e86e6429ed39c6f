using System;
using System.Globalization;
using Common;
using Common.Monetization;
using Common.Tools;
using Common.ViewModels;
using Monetization.Payments.PriceProvidersInterfaces;
using RalsaBex;
using VideoDownloader.Monetization.Packs;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;

namespace VideoDownloader.ViewModels.Packs.Factories
{
    /// <summary>
    /// The super-sale pack's install screens: its offer at the discount price, paid by PayPal or
    /// card, and its key entry. Each step tells the sale funnel.
    /// </summary>
    public class SuperSaleInstallViewModelsFactory : IPackInstallViewModelsFactory
    {
        private readonly ActivationViewModelBase _activationViewModel;
        private readonly Action<ViewModelBase> _changeViewModel;
        private readonly IPaymentFactory _paymentFactory;
        private readonly IFvdSuperSalePackStateMachine _stateMachine;
        private readonly ISingleDiscountPriceProvider _priceProvider;
        private readonly string _caption;
        private readonly CultureInfo _culture;

        public SuperSaleInstallViewModelsFactory(ActivationViewModelBase activationViewModel, Action<ViewModelBase> changeViewModel,
            IProcessStarter processStarter, IPaymentFactory paymentFactory, IFvdSuperSalePackStateMachine stateMachine,
            ISingleDiscountPriceProvider priceProvider, string caption, IOptions options, CultureInfo culture)
        {
            _activationViewModel = activationViewModel;
            _changeViewModel = changeViewModel;
            _paymentFactory = paymentFactory;
            _stateMachine = stateMachine;
            _priceProvider = priceProvider;
            _caption = caption;
            _culture = culture;
        }

        public ActivationViewModelBase ActivationViewModel => _activationViewModel;

        public ViewModelBase CreateStartingViewModel()
        {
            _stateMachine.Fire(SuperSalePackStateMachineTrigger.PremiumPackPurchaseFormShown);
            return new SuperSaleStartingViewModel(this)
            {
                Title = _caption,
                Price = _priceProvider.GetPriceWithDiscount().ToString("C", _culture ?? CultureInfo.CurrentCulture),
                PriceWithoutDiscount = _priceProvider.GetPriceWithoutDiscount().ToString("C", _culture ?? CultureInfo.CurrentCulture)
            };
        }

        public ViewModelBase CreateEnterKeyViewModel()
        {
            return new InstallPackEnterKeyViewModel(this) { Title = _caption };
        }

        private class SuperSaleStartingViewModel : InstallPackStartingViewModel
        {
            private readonly SuperSaleInstallViewModelsFactory _factory;

            public SuperSaleStartingViewModel(SuperSaleInstallViewModelsFactory factory)
                : base(factory, factory._changeViewModel)
            {
                _factory = factory;
            }

            public string Price { get; set; }
            public string PriceWithoutDiscount { get; set; }

            protected override IWebPayment GetPayPalPayment() => _factory._paymentFactory.GetPayPalPayment();

            protected override IWebPayment GetFastSpringPayment() => _factory._paymentFactory.GetCardWebPayment();

            protected override void SendActivateStatistics() =>
                _factory._stateMachine.Fire(SuperSalePackStateMachineTrigger.UserClickedPayPalOneYearButtonOnTwoPricesWindow);

            protected override void SendActivateByCardStatistics() =>
                _factory._stateMachine.Fire(SuperSalePackStateMachineTrigger.UserClickedCardOneYearButtonOnTwoPricesWindow);

            protected override void SendInsertKeyStatistics()
            {
            }
        }
    }
}
