/*
 * Builds the two subscription packs offered for sale, premium and remove-branding, which differ
 * only in their text provider, the state-machine trigger fired on install, and their six product
 * IDs. Both public methods hand those values to one private builder. That builder prices three
 * periods through the prices provider, turns each period into a PayPal and a card payment, and
 * wires everything into a SubscriptionPack. Every pack this factory creates shares the injected
 * services, and the prices are read while each pack is built, once per period.
 */
using System.Net.Http;
using Analytics;
using Common;
using Common.Models.Packs;
using Common.Tools;
using Common.Tools.Monetization;
using Common.Tools.Web;
using RalsaBex;
using Monetization.Payments;
using VideoDownloader.Models.Packs;
using VideoDownloader.Monetization.Packs;
using VideoDownloader.Services;
using VideoDownloader.Services.TextProviders;

namespace VideoDownloader.Monetization.Builders
{
    public class SubscriptionPackFactory
    {
        #region Fields

        /// <summary>
        /// Source of the short, long and unlimited period prices; used when building payments and
        /// also handed to each pack.
        /// </summary>
        private readonly ISubscriptionPricesProvider _subscriptionPricesProvider;
        private readonly IPaymentActicationViewModelFactory _premiumPackPaymentActicationViewModelFactory;
        private readonly IWebPaymentAnalyticsSender _webPaymentAnalyticsSender;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IAnalytics _analytics;
        private readonly IOptions _options;
        /// <summary>
        /// The install handler reaches this through ?., so a null value there just skips firing the
        /// trigger; each pack also receives it as given.
        /// </summary>
        private readonly IPremiumPackSaleStateMachine _premiumPackSalesStateMachine;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Supplies the user ID and culture for every payment, and is passed on to each pack.
        /// </summary>
        private readonly ApplicationSettings _applicationSettings;

        #endregion



        #region Ctor

        /// <summary>
        /// Stores the services as given; none is checked for null here.
        /// </summary>
        public SubscriptionPackFactory(ISubscriptionPricesProvider subscriptionPricesProvider,
                                       IPaymentActicationViewModelFactory premiumPackPaymentActicationViewModelFactory, IWebPaymentAnalyticsSender webPaymentAnalyticsSender,
                                       IEnvironmentProvider environmentProvider, IAnalytics analytics, IOptions options, IPremiumPackSaleStateMachine premiumPackSalesStateMachine,
                                       HttpClient httpClient, ApplicationSettings applicationSettings)
        {
            _subscriptionPricesProvider = subscriptionPricesProvider;
            _premiumPackPaymentActicationViewModelFactory = premiumPackPaymentActicationViewModelFactory;
            _webPaymentAnalyticsSender = webPaymentAnalyticsSender;
            _environmentProvider = environmentProvider;
            _analytics = analytics;
            _options = options;
            _premiumPackSalesStateMachine = premiumPackSalesStateMachine;
            _httpClient = httpClient;
            _applicationSettings = applicationSettings;
        }

        #endregion


        #region CreatePacks

        /// <summary>
        /// The one-month IDs fill the short-period slots, the six-month IDs the long-period slots,
        /// and the unlimited IDs the unlimited slots; each period uses the same string for PayPal
        /// and FastSpring.
        /// </summary>
        public IPack CreatePremiumPack()
        {
            const string onemonthshortPeriodPayPalProductId = "dravotopremiumpacksubscriptionfor1month";
            const string sixmonthsshortPeriodPayPalProductId = "dravotopremiumpacksubscriptionfor6months";
            const string unlimitedshortPeriodPayPalProductId = "dravotounlimitedpremiumpack";
            const string onemonthshortPeriodFastSpringProductId = "dravotopremiumpacksubscriptionfor1month";
            const string sixmonthsshortPeriodFastSpringProductId = "dravotopremiumpacksubscriptionfor6months";
            const string unlimitedshortPeriodFastSpringProductId = "dravotounlimitedpremiumpack";
            const PremiumPackSaleStateMachine.Trigger formShownTrigger = PremiumPackSaleStateMachine.Trigger.PremiumPackFormShown;
            return CreateSubscriptionPack(new PremiumSubscriptionPackTextProvider(),
                                          formShownTrigger,
                                          onemonthshortPeriodPayPalProductId,
                                          onemonthshortPeriodFastSpringProductId,
                                          sixmonthsshortPeriodPayPalProductId,
                                          sixmonthsshortPeriodFastSpringProductId,
                                          unlimitedshortPeriodPayPalProductId,
                                          unlimitedshortPeriodFastSpringProductId);
        }

        /// <summary>
        /// Same shape as CreatePremiumPack, with remove-branding product IDs and text and the
        /// RemoveBrandingFormShown trigger.
        /// </summary>
        public IPack CreateRemoveBrandingPack()
        {
            const string onemonthshortPeriodPayPalProductId = "dravotoremovebrandingsubscriptionfor1month";
            const string sixmonthsshortPeriodPayPalProductId = "dravotoremovebrandingsubscriptionfor6months";
            const string unlimitedshortPeriodPayPalProductId = "dravotounlimitedremovebranding";
            const string onemonthshortPeriodFastSpringProductId = "dravotoremovebrandingsubscriptionfor1month";
            const string sixmonthsshortPeriodFastSpringProductId = "dravotoremovebrandingsubscriptionfor6months";
            const string unlimitedshortPeriodFastSpringProductId = "dravotounlimitedremovebranding";

            const PremiumPackSaleStateMachine.Trigger formShownTrigger = PremiumPackSaleStateMachine.Trigger.RemoveBrandingFormShown;
            return CreateSubscriptionPack(new RemoveBrandingSubscriptionPackTextProvider(),
                                          formShownTrigger,
                                          onemonthshortPeriodPayPalProductId,
                                          onemonthshortPeriodFastSpringProductId,
                                          sixmonthsshortPeriodPayPalProductId,
                                          sixmonthsshortPeriodFastSpringProductId,
                                          unlimitedshortPeriodPayPalProductId,
                                          unlimitedshortPeriodFastSpringProductId);
        }

        /// <summary>
        /// Both unlimited IDs default to null, but both callers in this class pass them; a call
        /// that omits them would still build an unlimited PaymentFactory, with null IDs.
        /// </summary>
        private IPack CreateSubscriptionPack(ISubscriptionPackTextProvider textProvider,
                                             PremiumPackSaleStateMachine.Trigger formShownTrigger,
                                             string shortPeriodPayPalProductId,
                                             string shortPeriodFastSpringProductId,
                                             string longPeriodPayPalProductId,
                                             string longPeriodFastSpringProductId,
                                             string unlimitedPeriodPayPalProductId  = null,
                                             string unlimitedPeriodFastSpringProductId = null)
        {
            // One PaymentFactory per period. Each pairs that period's PayPal and FastSpring IDs
            // with its price from the provider, the user ID as a string, and the shared analytics,
            // environment, HTTP client and culture.
            PaymentFactory paymentFactoryShortPeriod = new PaymentFactory(shortPeriodPayPalProductId, shortPeriodFastSpringProductId, _subscriptionPricesProvider.GetShortPeriodPrice(), _applicationSettings.UserID.ToString(),
                                                                          _webPaymentAnalyticsSender, _environmentProvider, _analytics, _httpClient, _applicationSettings.Culture);
            PaymentFactory paymentFactoryLongPeriod = new PaymentFactory(longPeriodPayPalProductId, longPeriodFastSpringProductId, _subscriptionPricesProvider.GetLongPeriodPrice(), _applicationSettings.UserID.ToString(), 
                                                                         _webPaymentAnalyticsSender, _environmentProvider, _analytics, _httpClient, _applicationSettings.Culture);
            PaymentFactory paymentFactoryUnlimitedPeriod = new PaymentFactory(unlimitedPeriodPayPalProductId, unlimitedPeriodFastSpringProductId, _subscriptionPricesProvider.GetUnlimitedPeriodPrice(), _applicationSettings.UserID.ToString(), 
                                                                              _webPaymentAnalyticsSender, _environmentProvider, _analytics, _httpClient, _applicationSettings.Culture);
            // Argument order matters: the PayPal payment then the card payment, for the short,
            // then long, then unlimited periods; swapping a pair would attach a payment to the
            // wrong price.
            SubscriptionPaymentProvider paymentProvider = new SubscriptionPaymentProvider(paymentFactoryShortPeriod.GetPayPalPayment(), paymentFactoryShortPeriod.GetCardWebPayment(), 
                                                                                          paymentFactoryLongPeriod.GetPayPalPayment(), paymentFactoryLongPeriod.GetCardWebPayment(),
                                                                                          paymentFactoryUnlimitedPeriod.GetPayPalPayment(), paymentFactoryUnlimitedPeriod.GetCardWebPayment());
            // Besides the payments, text provider and options, the pack also keeps the prices
            // provider and the state machine.
            SubscriptionPack subscriptionPack = new SubscriptionPack(_subscriptionPricesProvider, paymentProvider,  _premiumPackPaymentActicationViewModelFactory, _options, _premiumPackSalesStateMachine, textProvider, _applicationSettings);
            // The lambda captures formShownTrigger, so each pack fires its own trigger on install;
            // with a null state machine the handler does nothing.
            subscriptionPack.OnInstall += () => _premiumPackSalesStateMachine?.Fire(formShownTrigger);
            // Callers get the value returned by WithInstallFailedUrlOpenerHandler, configured with
            // a new UrlOpener, rather than subscriptionPack directly.
            return subscriptionPack.WithInstallFailedUrlOpenerHandler(new UrlOpener());
        }

        #endregion
    }
}
