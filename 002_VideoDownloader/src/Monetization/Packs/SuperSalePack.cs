/*
 * Wires a super-sale premium pack into the shared pack install flow. Install first fires the
 * DisplayClicked trigger on the super-sale state machine, then builds a view-model factory
 * function and hands it to the base InstallInternal. The constructor-injected services are stored
 * unchanged and passed on to the payment activation view model and the super-sale install factory.
 */
using System;
using System.Globalization;
using Common;
using Common.Models;
using Common.Monetization;
using Common.Services;
using Common.Tools;
using Common.ViewModels;
using RalsaBex;
using Monetization.Payments.PriceProvidersInterfaces;
using VideoDownloader.Monetization.Packs.Abstract;
using VideoDownloader.ViewModels.Packs.Factories;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;

namespace VideoDownloader.Monetization.Packs
{
    public class SuperSalePack : BasePack
    {
        public SuperSalePack(IPaymentFactory superSalePackPaymentFactory,
            IPaymentCheckerFactory superSalePackPackPaymentCheckerFactory, ILicenseKeySetter licenseKeySetter,
            CultureInfo culture, IPresenter successPopupPresenter, ISuperSalePackStateMachine superSaleStateMachine,
            ISingleDiscountPriceProvider superSaleDiscountPricesProvider, IKeyActivationStatisticsSender keyActivationStatisticsSender, IOptions options)
        {
            _superSalePackPaymentFactory = superSalePackPaymentFactory;
            _superSalePackPackPaymentCheckerFactory = superSalePackPackPaymentCheckerFactory;
            _licenseKeySetter = licenseKeySetter;
            _culture = culture;
            _successPopupPresenter = successPopupPresenter;
            _superSaleStateMachine = superSaleStateMachine;
            _superSaleDiscountPricesProvider = superSaleDiscountPricesProvider;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _options = options;
        }

        /// <summary>
        /// A new Uri is built on every read; the Uri constructor throws if the string is not a
        /// valid absolute URI.
        /// </summary>
        public override Uri PackSiteUri => new Uri(DorteTra.PremiumLearnMoreUrl);

        public override void Install(string eventSource, Object owner = null)
        {
            // The trigger is fired before the factory is built, so the state machine records the
            // click even if building or installing later fails.
            _superSaleStateMachine.Fire(SuperSalePackStateMachineTrigger.DisplayClicked);
            var installViewModelsFactoryFunc = CreateInstallViewModelsFactory(eventSource);
            InstallInternal(installViewModelsFactoryFunc, owner);
        }

        #region Overriden methods

        protected override Func<Action<ViewModelBase>, IPackInstallViewModelsFactory>
            CreateInstallViewModelsFactory(string eventSource)
        {
            // Built once per call, outside the lambda, so every factory the returned function
            // creates shares this one activation view model and payment checker instance.
            var paymentActivationViewModel = new PaymentActivationViewModelSuperSalePack(
                new DefaultProcessStarter(), MinimalDonateInDollars, _superSalePackPackPaymentCheckerFactory
                    .CreateInstance(), _keyActivationStatisticsSender, _licenseKeySetter, _successPopupPresenter);
            // The caller supplies setNextViewModel, which the install factory receives so it can
            // advance to the next view model.
            return
                setNextViewModel =>
                    new SuperSaleInstallViewModelsFactory(paymentActivationViewModel, setNextViewModel,
                        new DefaultProcessStarter(), _superSalePackPaymentFactory, _superSaleStateMachine,
                        _superSaleDiscountPricesProvider, DorteTra.WndSuperSaleCaption, _options, _culture);
        }

        #endregion

        #region Fields

        private readonly IPaymentFactory _superSalePackPaymentFactory;
        private readonly IPaymentCheckerFactory _superSalePackPackPaymentCheckerFactory;
        private readonly ILicenseKeySetter _licenseKeySetter;
        private readonly CultureInfo _culture;
        private readonly IPresenter _successPopupPresenter;
        private readonly ISuperSalePackStateMachine _superSaleStateMachine;
        private readonly ISingleDiscountPriceProvider _superSaleDiscountPricesProvider;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly IOptions _options;

        /// <summary>
        /// Passed as the second constructor argument of the super-sale payment activation view
        /// model.
        /// </summary>
        private const int MinimalDonateInDollars = 2;

        #endregion
    }
}
