/*
 * Sells the super-sale pack through the shared pack install flow. Install first fires the Install
 * trigger on the super-sale state machine. It then builds the install view-model factory and hands
 * it to InstallInternal, which shows the modal dialog. The factory combines a payment activation
 * view model with the payment factory, discount price provider, options and culture this pack
 * holds. The activation view model is built once per Install, with a fresh payment checker.
 */
using System;
using System.Globalization;
using Common;
using Common.Models;
using Common.Models.Packs;
using Common.Monetization;
using Common.Services;
using Common.Tools;
using Common.ViewModels;
using Monetization.Payments.PriceProvidersInterfaces;
using VideoDownloader.Monetization.Packs.Abstract;
using VideoDownloader.ViewModels.Packs.Factories;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;
using Window = System.Windows.Window;

namespace VideoDownloader.Monetization.Packs
{
    public class FvdSuperSalePack : BasePack
    {
        private readonly IPaymentFactory _superSalePackPaymentFactory;
        private readonly IPaymentCheckerFactory _superSalePackPackPaymentCheckerFactory;
        private readonly ILicenseKeySetter _licenseKeySetter;
        private readonly CultureInfo _culture;
        private readonly IPresenter _successPopupPresenter;
        private readonly IFvdSuperSalePackStateMachine _fvdSuperSaleStateMachine;
        private readonly ISingleDiscountPriceProvider _superSaleDiscountPricesProvider;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly RalsaBex.IOptions _options;
        /// <summary>
        /// Passed to the payment activation view model as its minimal donate amount.
        /// </summary>
        private const int MinimalDonateInDollars = 2;

        public override Uri PackSiteUri
        {
            // A new Uri is built from DorteTra.PremiumLearnMoreUrl on every read.
            get { return new Uri(DorteTra.PremiumLearnMoreUrl); }
        }

        public FvdSuperSalePack(IPaymentFactory superSalePackPaymentFactory, IPaymentCheckerFactory superSalePackPackPaymentCheckerFactory, ILicenseKeySetter licenseKeySetter,
       CultureInfo culture,  IPresenter successPopupPresenter, IFvdSuperSalePackStateMachine fvdSuperSaleStateMachine, ISingleDiscountPriceProvider superSaleDiscountPricesProvider, 
            IKeyActivationStatisticsSender keyActivationStatisticsSender, RalsaBex.IOptions options)
        {
            _superSalePackPaymentFactory = superSalePackPaymentFactory;
            _superSalePackPackPaymentCheckerFactory = superSalePackPackPaymentCheckerFactory;
            _licenseKeySetter = licenseKeySetter;
            _culture = culture;
            _successPopupPresenter = successPopupPresenter;
            _fvdSuperSaleStateMachine = fvdSuperSaleStateMachine;
            _superSaleDiscountPricesProvider = superSaleDiscountPricesProvider;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _options = options;
        }

        public override void Install(string eventSource, object owner = null)
        {
            // The trigger is fired before the dialog is built, so it has already fired even if
            // building or showing the dialog then fails.
            _fvdSuperSaleStateMachine.Fire(SuperSalePackStateMachineTrigger.Install);
            var createInstallViewModelsFactory = CreateInstallViewModelsFactory(eventSource);
            InstallInternal(createInstallViewModelsFactory, owner);
        }

        protected override Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(string eventSource)
        {
            // The activation view model is created here, outside the returned lambda, so every
            // factory the lambda builds shares this one instance and its payment checker.
            var paymentActivationViewModel = new PaymentActivationViewModelSuperSalePack(
                new DefaultProcessStarter(), MinimalDonateInDollars, _superSalePackPackPaymentCheckerFactory.CreateInstance(),
                _keyActivationStatisticsSender, _licenseKeySetter, _successPopupPresenter);
            // Whoever calls the lambda supplies setNextViewModel. The factory also gets its own
            // DefaultProcessStarter, apart from the one given to the activation view model, and
            // the super-sale caption from DorteTra.
            return setNextViewModel =>
                new SuperSaleInstallViewModelsFactory(
                    paymentActivationViewModel, setNextViewModel, new DefaultProcessStarter(), _superSalePackPaymentFactory,
                    _fvdSuperSaleStateMachine, _superSaleDiscountPricesProvider, DorteTra.WndSuperSaleCaption,
                    _options, _culture);
        }
    }
}
