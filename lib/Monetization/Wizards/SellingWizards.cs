/*
 * Sells the premium pack and activates keys the user already owns, through three wizard flows: a
 * key-only form, the main sales window with its subscription offers, and the exit offer with one
 * product. Each factory keeps its services in fields, and CreateInstance returns a private nested
 * wizard that reads them through its factory reference, so every wizard a factory makes shares the
 * same services. Key entry in the sales and exit windows goes through
 * PremiumKeyActivation.Activate. The key-only wizard runs its own offline checks before the same
 * check, reactivate and retry sequence against the licence checker. The sales and exit wizards
 * read the window's choice (IsPremiumChosen, IsDeclined) right after NavigateTo returns, and raise
 * Completed or OfferDeclined from it.
 */
using System;
using System.Linq;
using Analytics;
using Analytics.Events.FVD;
using Common.Features;
using Common.Services;
using Common.Tools;
using Common.Tools.LicenseValidation;
using Monetization.Model;
using Monetization.Packs;
using Monetization.Payments;
using Monetization.Payments.PriceProvidersInterfaces;
using Monetization.Services;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.PackForms;
using Monetization.Services.TextProviders.PackInstalled;
using Monetization.ViewModels;
using ILicenseChecker = Common.Tools.License.ILicenseChecker;

namespace Monetization.Wizards
{
    /// <summary>
    /// The activation of the premium pack by a key: a key activated on another computer is moved
    /// here when the activation server agrees. Once activated, the notice shows and the sales
    /// window closes.
    /// </summary>
    internal static class PremiumKeyActivation
    {
        /// <summary>
        /// Returns the message for the final activation result, after at most one retry. The form
        /// is closed only when that final result is valid; otherwise it stays open and the returned
        /// text says why.
        /// </summary>
        public static string Activate(string key, PremiumPack premiumPack, KeyValidationTextProvider texts, IKeyActivationStatisticsSender statistics,
            INotifyDialogShower notifyDialogShower, IReactivateKeyService reactivateKeyService, INavigator navigator, object form)
        {
            // First attempt against the pack.
            var result = premiumPack.Activate(key);
            // Reactivate runs only for a key that is invalid and bound to another machine, because
            // of short-circuit evaluation. If it returns false, the first result is kept and
            // reported.
            if (!result.IsKeyValid && result.IsKeyActivatedOnAnotherMachine && reactivateKeyService.Reactivate(key))
            {
                // The retry's result replaces the first one even if it is still invalid; there is
                // no further retry.
                result = premiumPack.Activate(key);
            }
            // Statistics go out once per call, with the validity after any retry, so a reactivated
            // key is counted as a single success.
            statistics.Send(key, result.IsKeyValid);
            if (result.IsKeyValid)
            {
                // The installed notice is shown before the sales window is closed.
                notifyDialogShower.Show();
                navigator.CloseByInstance(form);
            }
            // The text is produced from the result even on success, after the form has been
            // closed.
            return texts.GetText(result);
        }
    }

    /// <summary>
    /// Each call gives a new key-entry wizard.
    /// </summary>
    public interface IAlreadyHaveKeyWizardFactory
    {
        IAlreadyHaveKeyWizard CreateInstance();
    }

    /// <summary>
    /// Takes a key the user already bought: its form is checked offline, then a key not yet active
    /// here goes to the licence check and, when it passes, to the program's options.
    /// </summary>
    public class AlreadyHaveKeyWizardFactory : IAlreadyHaveKeyWizardFactory
    {
        private readonly INavigator _navigator;
        private readonly IReactivateKeyService _reactivateKeyService;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly ILicenseChecker _licenseChecker;
        private readonly ILicenseKeySetter _licenseKeySetter;
        /// <summary>
        /// Keys already active on this PC, checked before any licence call.
        /// </summary>
        private readonly IActivatedKeysProvider _activatedKeysProvider;
        /// <summary>
        /// Offline check of the key's form, done before the licence checker is contacted.
        /// </summary>
        private readonly IValidator _keyValidator;
        private readonly IAlreadyHaveKeyTextProvidersFactory _textProvidersFactory;
        private readonly INotifyDialogShowerFactory _notifyDialogShowerFactory;
        /// <summary>
        /// Records when a key was last activated; called only after a valid check.
        /// </summary>
        private readonly LastKeyActivationInfoSetter _lastKeyActivationInfoSetter;

        public AlreadyHaveKeyWizardFactory(INavigator navigator, IAnalytics analytics, IReactivateKeyService reactivateKeyService,
            IKeyActivationStatisticsSender keyActivationStatisticsSender, ILicenseChecker licenseChecker, ILicenseKeySetter licenseKeySetter,
            IActivatedKeysProvider activatedKeysProvider, IValidator keyValidator, FvdApplicationShortNameProvider applicationShortNameProvider,
            IAlreadyHaveKeyTextProvidersFactory textProvidersFactory, INotifyDialogShowerFactory notifyDialogShowerFactory,
            LastKeyActivationInfoSetter lastKeyActivationInfoSetter)
        {
            _navigator = navigator;
            _reactivateKeyService = reactivateKeyService;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _licenseChecker = licenseChecker;
            _licenseKeySetter = licenseKeySetter;
            _activatedKeysProvider = activatedKeysProvider;
            _keyValidator = keyValidator;
            _textProvidersFactory = textProvidersFactory;
            _notifyDialogShowerFactory = notifyDialogShowerFactory;
            _lastKeyActivationInfoSetter = lastKeyActivationInfoSetter;
        }

        /// <summary>
        /// Each wizard gets its own text provider but shares this factory's services.
        /// </summary>
        public IAlreadyHaveKeyWizard CreateInstance() => new AlreadyHaveKeyWizard(this);

        private class AlreadyHaveKeyWizard : IAlreadyHaveKeyWizard
        {
            private readonly AlreadyHaveKeyWizardFactory _factory;
            private readonly IAlreadyHaveKeyTextProvider _texts;
            /// <summary>
            /// Set by Start; Activate closes this instance on success, so Activate must run after
            /// Start. It can only be reached through the view model that Start creates.
            /// </summary>
            private AlreadyHaveKeyViewModel _form;

            public AlreadyHaveKeyWizard(AlreadyHaveKeyWizardFactory factory)
            {
                _factory = factory;
                // The text provider is chosen once per wizard and used for every message Activate
                // returns.
                _texts = factory._textProvidersFactory.Create(AlreadyHaveKeyTextProviderType.NotEmptyKeyTextProvider);
            }

            public void Start()
            {
                // Activate is handed to the view model as its callback: the entered text goes in,
                // and the returned string is the reply.
                _form = new AlreadyHaveKeyViewModel(_texts.Title, _texts.EnterKeyOrEmailMessage, Activate);
                _factory._navigator.NavigateTo<IAlreadyHaveKeyViewModel>(_form);
            }

            private string Activate(string key)
            {
                // Trimming comes before every check, so " K1 " is validated, looked up and stored
                // as "K1".
                key = key.Trim();
                // Input made only of whitespace trims to empty and stops here, with no network
                // call and no statistics.
                if (key.Length == 0) return _texts.EmptyKeyMessage;
                // Keys of the wrong form stop here, so neither the licence checker nor statistics
                // see them.
                if (!_factory._keyValidator.Check(key)) return _texts.IllegalKeyMessage;
                // A key already active on this PC gets its own message without a licence check.
                if (_factory._activatedKeysProvider.GetActivatedKeys().Contains(key)) return _texts.KeyAlreadyActivatedOnThisPcMessage;

                // Same check, reactivate and single-retry sequence as PremiumKeyActivation, but
                // against the licence checker rather than the pack.
                var result = _factory._licenseChecker.CheckKey(key);
                if (!result.IsKeyValid && result.IsKeyActivatedOnAnotherMachine && _factory._reactivateKeyService.Reactivate(key))
                {
                    result = _factory._licenseChecker.CheckKey(key);
                }
                // Sent only for keys that reached the licence checker, with the final validity.
                _factory._keyActivationStatisticsSender.Send(key, result.IsKeyValid);
                if (result.IsKeyValid)
                {
                    // Success order: store the key, record the time, show the premium installed
                    // notice, close the form, then reply with thanks.
                    _factory._licenseKeySetter.SetLicenseKey(key);
                    _factory._lastKeyActivationInfoSetter.SetLastKeyActivationTime();
                    _factory._notifyDialogShowerFactory.CreateNotifyDialogShower(new PremiumPackInstalledTextProvider()).Show();
                    _factory._navigator.CloseByInstance(_form);
                    return _texts.ThankYouMessage;
                }
                // Failure messages go by precedence: blacklisted, then bound to another machine,
                // then expired, then general instructions. A key that is both blacklisted and
                // bound elsewhere gets IllegalKeyMessage.
                if (result.IsKeyBlackListed) return _texts.IllegalKeyMessage;
                // Reached when reactivation failed, or when the retry still reports the key bound
                // to another machine.
                if (result.IsKeyActivatedOnAnotherMachine) return _texts.AlreadyActivatedKeyMessage;
                return result.IsKeyExpired ? _texts.KeyHasExpiredText : _texts.WrongKeyInstructionsMessage;
            }
        }
    }
}

namespace Monetization.Wizards.Downloader
{
    /// <summary>
    /// Sells the premium pack from its sales window: the one-year and unlimited offers (the
    /// unlimited one at the discount price while the discount offer applies), by PayPal or card
    /// through the payment systems, or its key. Completed is raised when the window closes.
    /// StartWithBarrier first tells that long videos need the pack; the gift may lift that instead.
    /// </summary>
    public class PremiumPackSellingWizardFactory : IPremiumPackSellingWizardFactory
    {
        private readonly PremiumPack _premiumPack;
        private readonly INavigator _navigator;
        private readonly KeyValidationTextProvider _keyValidationTextProvider;
        private readonly INotifyDialogShower _notifyDialogShower;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly PayPalSystem _payPalSystem;
        private readonly FastSpringSystem _fastSpringSystem;
        private readonly IPackFormsTextProvider _formsTextProvider;
        private readonly PremiumPackFeaturesTextProvider _featuresTextProvider;
        private readonly IReactivateKeyService _reactivateKeyService;
        /// <summary>
        /// When applicable, the discount price provider is handed to the offers factory; otherwise
        /// null is passed in its place.
        /// </summary>
        private readonly IBusinessFeature _discountDisplayCondition;
        private readonly IGift _gift;
        private readonly IAnalytics _analytics;
        private readonly FvdPackOffersFactory _offersFactory;
        /// <summary>
        /// Prices for the subscription offers.
        /// </summary>
        private readonly ISubscriptionPricesProvider _pricesProvider;
        private readonly IDiscountPriceProvider _discountPriceProvider;

        public PremiumPackSellingWizardFactory(PremiumPack premiumPack, INavigator navigator, OfferCurrencyProvider currencyProvider,
            KeyValidationTextProvider keyValidationTextProvider, ILicenseChecker licenseChecker, INotifyDialogShower notifyDialogShower,
            IExecutor executor, IKeyActivationStatisticsSender keyActivationStatisticsSender, PayPalSystem payPalSystem,
            FastSpringSystem fastSpringSystem, IPackFormsTextProvider formsTextProvider, PremiumPackFeaturesTextProvider featuresTextProvider,
            IReactivateKeyService reactivateKeyService, IBusinessFeature discountDisplayCondition, IGift gift, IAnalytics analytics,
            IExtendablePaymentParametersBuilder paymentParametersBuilder, FvdPackOffersFactory offersFactory,
            ISubscriptionPricesProvider pricesProvider, IDiscountPriceProvider discountPriceProvider)
        {
            _premiumPack = premiumPack;
            _navigator = navigator;
            _keyValidationTextProvider = keyValidationTextProvider;
            _notifyDialogShower = notifyDialogShower;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _payPalSystem = payPalSystem;
            _fastSpringSystem = fastSpringSystem;
            _formsTextProvider = formsTextProvider;
            _featuresTextProvider = featuresTextProvider;
            _reactivateKeyService = reactivateKeyService;
            _discountDisplayCondition = discountDisplayCondition;
            _gift = gift;
            _analytics = analytics;
            _offersFactory = offersFactory;
            _pricesProvider = pricesProvider;
            _discountPriceProvider = discountPriceProvider;
        }

        /// <summary>
        /// Each call gives a new wizard over this factory's services.
        /// </summary>
        public IPremiumPackSellingWizard CreateInstance(FvdPremiumPackPurchaseFormSource source) => new PremiumPackSellingWizard(this);

        private class PremiumPackSellingWizard : IPremiumPackSellingWizard
        {
            private readonly PremiumPackSellingWizardFactory _factory;

            public PremiumPackSellingWizard(PremiumPackSellingWizardFactory factory)
            {
                _factory = factory;
            }

            /// <summary>
            /// Raised after the sales window's NavigateTo returns, whether the window was opened by
            /// Start or StartWithBarrier declined it.
            /// </summary>
            public event Action Completed;

            public void Start()
            {
                var pack = _factory._formsTextProvider.PackName;
                // The show event is sent once per Start, before the offers are built.
                _factory._analytics.HandleEvent(new ShowPaidOfferEvent(pack));
                // IsApplicable is evaluated on every Start, so the discount follows the condition
                // at the moment the window opens.
                var offers = _factory._offersFactory.CreateOffers(pack, _factory._pricesProvider,
                    _factory._discountDisplayCondition.IsApplicable() ? _factory._discountPriceProvider : null);
                // Declared first so the key callback captures the variable and sees the assigned
                // form when it is invoked later, to close it.
                PackStateViewModel form = null;
                // Each offer becomes a view model with two pay callbacks, PayPal and card, both
                // routed through Pay.
                form = new PackStateViewModel(_factory._formsTextProvider.Title, _factory._featuresTextProvider.Features,
                    offers.Select(offer => new PackOfferViewModel(offer, chosen => Pay(chosen, _factory._payPalSystem), chosen => Pay(chosen, _factory._fastSpringSystem))),
                    key => PremiumKeyActivation.Activate(key, _factory._premiumPack, _factory._keyValidationTextProvider, _factory._keyActivationStatisticsSender,
                        _factory._notifyDialogShower, _factory._reactivateKeyService, _factory._navigator, form));
                _factory._navigator.NavigateTo<IPackStateViewModel>(form);
                // Raised once NavigateTo has returned.
                Completed?.Invoke();
            }

            /// <summary>
            /// Shows the duration popup first. Its second callback opens the gift window on top of
            /// it. After the popup returns, a chosen premium leads into Start, which raises
            /// Completed itself; otherwise Completed is raised here. Either way Completed fires
            /// once.
            /// </summary>
            public void StartWithBarrier()
            {
                // Null first, so the close callback can capture the popup it closes.
                VideoDurationConstraintPopupViewModel popup = null;
                popup = new VideoDurationConstraintPopupViewModel(() => _factory._navigator.CloseByInstance(popup), () =>
                {
                    // Same capture pattern: the gift window closes its own instance through the
                    // navigator.
                    GiftViewModel gift = null;
                    gift = new GiftViewModel(_factory._gift, () => _factory._navigator.CloseByInstance(gift));
                    _factory._navigator.NavigateTo<IGiftViewModel>(gift);
                });
                _factory._navigator.NavigateTo(popup);
                // Read after NavigateTo returns, so it holds the choice made in the popup.
                if (popup.IsPremiumChosen)
                {
                    Start();
                }
                else
                {
                    Completed?.Invoke();
                }
            }

            /// <summary>
            /// Sends the click event for the offer kind, then starts the payment with the offer's
            /// product, price and currency.
            /// </summary>
            private void Pay(PackOffer offer, PaymentSystem system)
            {
                var pack = _factory._formsTextProvider.PackName;
                // The cast gives both branches of the conditional the common type IEvent.
                _factory._analytics.HandleEvent(offer.IsUnlimited ? (IEvent)new ClickPaidUnlimitedEvent(pack) : new ClickPaidOneYearEvent(pack));
                system.Pay(offer.Product, offer.Price, offer.Currency);
            }
        }
    }

    /// <summary>
    /// The premium pack's sale under the remove-branding form's texts.
    /// </summary>
    public class FvdRemoveBrandingPackSellingWizardFactory : PremiumPackSellingWizardFactory
    {
        /// <summary>
        /// Passes every argument unchanged to the base class. This class adds no members, so its
        /// sales window differs only through the providers that are injected.
        /// </summary>
        public FvdRemoveBrandingPackSellingWizardFactory(PremiumPack premiumPack, INavigator navigator, OfferCurrencyProvider currencyProvider,
            KeyValidationTextProvider keyValidationTextProvider, ILicenseChecker licenseChecker, INotifyDialogShower notifyDialogShower,
            IExecutor executor, IKeyActivationStatisticsSender keyActivationStatisticsSender, PayPalSystem payPalSystem,
            FastSpringSystem fastSpringSystem, IPackFormsTextProvider formsTextProvider, PremiumPackFeaturesTextProvider featuresTextProvider,
            IReactivateKeyService reactivateKeyService, IBusinessFeature discountDisplayCondition, IGift gift, IAnalytics analytics,
            IExtendablePaymentParametersBuilder paymentParametersBuilder, FvdPackOffersFactory offersFactory,
            ISubscriptionPricesProvider pricesProvider, IDiscountPriceProvider discountPriceProvider)
            : base(premiumPack, navigator, currencyProvider, keyValidationTextProvider, licenseChecker, notifyDialogShower, executor,
                keyActivationStatisticsSender, payPalSystem, fastSpringSystem, formsTextProvider, featuresTextProvider, reactivateKeyService,
                discountDisplayCondition, gift, analytics, paymentParametersBuilder, offersFactory, pricesProvider, discountPriceProvider)
        {
        }
    }
}

namespace Monetization.Wizards.ExitOffer
{
    /// <summary>
    /// Each call gives a new exit offer wizard.
    /// </summary>
    public interface IPackThroughExitOfferSellingWizardFactory
    {
        IPackThroughExitOfferSellingWizard CreateInstance();
    }

    /// <summary>
    /// The exit offer: one product at the exit price, by PayPal or card, or its key. A refusal
    /// raises OfferDeclined, any other close Completed.
    /// </summary>
    public class FvdPackThroughExitOfferSellingWizardFactory : IPackThroughExitOfferSellingWizardFactory
    {
        private readonly PremiumPack _premiumPack;
        /// <summary>
        /// Its lowercased name forms the offer's product identifier.
        /// </summary>
        private readonly Products _product;
        private readonly IAnalytics _analytics;
        private readonly INavigator _navigator;
        private readonly ExitOfferPriceProvider _priceProvider;
        private readonly OfferCurrencyProvider _currencyProvider;
        private readonly KeyValidationTextProvider _keyValidationTextProvider;
        private readonly INotifyDialogShower _notifyDialogShower;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly PayPalSystem _payPalSystem;
        private readonly FastSpringSystem _fastSpringSystem;
        private readonly IReactivateKeyService _reactivateKeyService;
        /// <summary>
        /// Makes the exit offer's show and click analytics events.
        /// </summary>
        private readonly ExitOfferEventsFactory _eventsFactory;

        public FvdPackThroughExitOfferSellingWizardFactory(PremiumPack premiumPack, Products product, IAnalytics analytics, INavigator navigator,
            ExitOfferPriceProvider priceProvider, OfferCurrencyProvider currencyProvider, KeyValidationTextProvider keyValidationTextProvider,
            ILicenseChecker licenseChecker, INotifyDialogShower notifyDialogShower, IExecutor executor,
            IKeyActivationStatisticsSender keyActivationStatisticsSender, PayPalSystem payPalSystem, FastSpringSystem fastSpringSystem,
            IReactivateKeyService reactivateKeyService, ExitOfferEventsFactory eventsFactory)
        {
            _premiumPack = premiumPack;
            _product = product;
            _analytics = analytics;
            _navigator = navigator;
            _priceProvider = priceProvider;
            _currencyProvider = currencyProvider;
            _keyValidationTextProvider = keyValidationTextProvider;
            _notifyDialogShower = notifyDialogShower;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _payPalSystem = payPalSystem;
            _fastSpringSystem = fastSpringSystem;
            _reactivateKeyService = reactivateKeyService;
            _eventsFactory = eventsFactory;
        }

        /// <summary>
        /// Each call gives a new exit offer wizard over this factory's services.
        /// </summary>
        public IPackThroughExitOfferSellingWizard CreateInstance() => new ExitOfferWizard(this);

        private class ExitOfferWizard : IPackThroughExitOfferSellingWizard
        {
            private readonly FvdPackThroughExitOfferSellingWizardFactory _factory;

            public ExitOfferWizard(FvdPackThroughExitOfferSellingWizardFactory factory)
            {
                _factory = factory;
            }

            /// <summary>
            /// Exactly one of Completed and OfferDeclined is raised per Start, after the window
            /// returns.
            /// </summary>
            public event Action Completed;
            public event Action OfferDeclined;

            public void Start()
            {
                _factory._analytics.HandleEvent(_factory._eventsFactory.CreateShowEvent());
                // The product identifier is "premium-" plus the lowercased enum name, so a value X
                // gives "premium-x". The price comes from the exit price provider and the currency
                // from the offer currency provider.
                var offer = new PackOffer("premium-" + _factory._product.ToString().ToLowerInvariant(), Resources.Monetization.Unlimited,
                    _factory._priceProvider.GetPrice(), _factory._currencyProvider.GetCurrency(), true);
                // Declared first so both the key callback and the decline callback capture the
                // form they close.
                ExitOfferStateViewModel form = null;
                // The last callback closes the form when the offer is refused; the view model's
                // IsDeclined is then read below.
                form = new ExitOfferStateViewModel(Resources.Monetization.PremiumPackTitle,
                    new PackOfferViewModel(offer, chosen => Pay(chosen, _factory._payPalSystem), chosen => Pay(chosen, _factory._fastSpringSystem)),
                    key => PremiumKeyActivation.Activate(key, _factory._premiumPack, _factory._keyValidationTextProvider, _factory._keyActivationStatisticsSender,
                        _factory._notifyDialogShower, _factory._reactivateKeyService, _factory._navigator, form),
                    () => _factory._navigator.CloseByInstance(form));
                _factory._navigator.NavigateTo<IExitOfferStateViewModel>(form);
                // Read after NavigateTo returns: a refusal raises OfferDeclined, and any other
                // close, including a successful key activation, raises Completed.
                if (form.IsDeclined)
                {
                    OfferDeclined?.Invoke();
                }
                else
                {
                    Completed?.Invoke();
                }
            }

            /// <summary>
            /// One click event for either payment system, sent before the payment starts.
            /// </summary>
            private void Pay(PackOffer offer, PaymentSystem system)
            {
                _factory._analytics.HandleEvent(_factory._eventsFactory.CreateClickEvent());
                system.Pay(offer.Product, offer.Price, offer.Currency);
            }
        }
    }
}
