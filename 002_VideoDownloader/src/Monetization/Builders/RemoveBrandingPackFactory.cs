/*
 * Builds the remove-branding pack and picks how it is delivered. CreatePack first creates the pack
 * with two web payment factories, one per price. It returns the pack through a plain PackFactory
 * when the given feature does not apply or no internet connection is found. Otherwise it returns
 * it through a GiraffeAdaptedPackFactory that wraps it in the discount-pack adapter. The
 * constructor only stores dependencies, and every CreatePack call builds a new pack.
 */
using System;
using Common;
using Common.Features;
using Common.Models;
using Common.Models.Packs;
using Common.Monetization;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using ILicenseChecker = Common.Tools.License.ILicenseChecker;
using Common.Tools.Monetization;
using Common.Tools.Web;
using RalsaBex;
using GAnalytics;
using Analytics;
using Monetization.Payments;
using VideoDownloader.Models.Packs;
using VideoDownloader.Monetization.Packs;
using VideoDownloader.Services;
using VideoDownloader.Tools;

namespace VideoDownloader.Monetization.Builders
{
    public class RemoveBrandingPackFactory
    {
        /// <summary>
        /// Passed into the adapter and checked there at install time. It is separate from the
        /// giraffeFeature argument of CreatePack, which decides only whether wrapping happens at
        /// all.
        /// </summary>
        private readonly IBusinessFeature _fvdGiraffeForPremiumPackFeature;
        private readonly IPaymentActicationViewModelFactory _premiumPackPaymentActicationViewModelFactory;
        private readonly IPaymentFactory _giraffePremiumPackPaymentFactory;
        private readonly IDiscountPackProvider _premiumPackPricesProvider;
        private readonly IOptions _options;
        /// <summary>
        /// Supplies the one-year and unlimited prices read while building the pack, and is also
        /// handed to the pack itself.
        /// </summary>
        private readonly IPackTwoPricesProvider _removeBrandingPackPricesProvider;
        private readonly ILicenseKeySetter _licenseKeySetter;
        private readonly global::Monetization.Packs.Downloader.ISaleStateMachine _saleStateMachine;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly WebPaymentAnalyticsSender _webPaymentAnalyticsSender;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly GAnalytics.GAnalytics.GAnalyticsCategorizedCollector _googleAnalyticsPremiumPackCollector;
        private readonly DateTime _installationDate;
        private readonly string _version;
        private readonly IAnalytics _analytics;
        private readonly System.Net.Http.HttpClient _httpClient;
        private readonly ApplicationSettings _applicationSettings;
        
        public RemoveBrandingPackFactory(IBusinessFeature fvdGiraffeForPremiumPackFeature, 
            IPaymentActicationViewModelFactory premiumPackPaymentActicationViewModelFactory, 
            IPaymentFactory giraffePremiumPackPaymentFactory, 
            IDiscountPackProvider premiumPackPricesProvider, 
            IOptions options, 
            IPackTwoPricesProvider removeBrandingPackPricesProvider,
            ILicenseKeySetter licenseKeySetter,
            global::Monetization.Packs.Downloader.ISaleStateMachine saleStateMachine,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            WebPaymentAnalyticsSender webPaymentAnalyticsSender,
            IEnvironmentProvider environmentProvider,
            GAnalytics.GAnalytics.GAnalyticsCategorizedCollector googleAnalyticsPremiumPackCollector,
            DateTime installationDate, 
            string version,
            IAnalytics analytics,
            System.Net.Http.HttpClient httpClient,
            ApplicationSettings applicationSettings)
        {
            _fvdGiraffeForPremiumPackFeature = fvdGiraffeForPremiumPackFeature;
            _premiumPackPaymentActicationViewModelFactory = premiumPackPaymentActicationViewModelFactory;
            _giraffePremiumPackPaymentFactory = giraffePremiumPackPaymentFactory;
            _premiumPackPricesProvider = premiumPackPricesProvider;
            _options = options;
            _removeBrandingPackPricesProvider = removeBrandingPackPricesProvider;
            _licenseKeySetter = licenseKeySetter;
            _saleStateMachine = saleStateMachine;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _webPaymentAnalyticsSender = webPaymentAnalyticsSender;
            _environmentProvider = environmentProvider;
            _googleAnalyticsPremiumPackCollector = googleAnalyticsPremiumPackCollector;
            _installationDate = installationDate;
            _version = version;
            _analytics = analytics;
            _httpClient = httpClient;
            _applicationSettings = applicationSettings;
        }

        public IPack CreatePack(IBusinessFeature giraffeFeature, ILicenseChecker premiumPackLicenseChecker)
        {
            // Builds the factory and takes one pack from it straight away, so the factory does not
            // outlive the call.
            return CreatePackFactory(giraffeFeature, premiumPackLicenseChecker).CreatePack();
        }

        private FvdRemoveBrandingPack CreateRemoveBrandingPack(ILicenseChecker premiumPackLicenseChecker)
        {
            // Prices are read once here, when the pack is built. The same string is passed as the
            // first two arguments of each payment factory, and the user ID and culture come from
            // the application settings.
            var paymentFactoryOneYear = new PaymentFactory("fvdpremiumpack1year", "fvdpremiumpack1year",
                _removeBrandingPackPricesProvider.GetOneYearPrice(), _applicationSettings.UserID.ToString(),
                _webPaymentAnalyticsSender, _environmentProvider, _analytics, _httpClient, _applicationSettings.Culture);
            var paymentFactoryUnlimited = new PaymentFactory("fvdpremiumpackunlimited", "fvdpremiumpackunlimited",
                _removeBrandingPackPricesProvider.GetUnlimitedPrice(), _applicationSettings.UserID.ToString(),
                _webPaymentAnalyticsSender, _environmentProvider, _analytics, _httpClient, _applicationSettings.Culture);

            // Passed as one-year PayPal, one-year card, unlimited PayPal and unlimited card. These
            // arguments are positional, so this order decides which payment the provider treats as
            // which.
            var paymentFactory = new TwoPricesPremiumPackPaymentProvider(paymentFactoryOneYear.GetPayPalPayment(),
                paymentFactoryOneYear.GetCardWebPayment(),
                paymentFactoryUnlimited.GetPayPalPayment(),
                paymentFactoryUnlimited.GetCardWebPayment());

            // The same two-price provider that supplied the payment amounts goes into the pack,
            // and the install-failed URL opener is attached right after construction, before the
            // pack is returned.
            var result = new FvdRemoveBrandingPack(premiumPackLicenseChecker, _removeBrandingPackPricesProvider, 
                paymentFactory, _environmentProvider, _installationDate,
                _googleAnalyticsPremiumPackCollector, 
                _options, 
                _licenseKeySetter,
                _saleStateMachine, _keyActivationStatisticsSender, _applicationSettings, _version);

            ((IPack)result).WithInstallFailedUrlOpenerHandler(new UrlOpener());

            return result;
        }

        private IPackFactory CreatePackFactory(IBusinessFeature giraffeFeature, ILicenseChecker premiumPackLicenseChecker)
        {
            // Created before the feature check so both branches hand out this very instance; the
            // lambdas capture it, so each factory returns the same pack every time.
            var removeBrandingPack = CreateRemoveBrandingPack(premiumPackLicenseChecker);

            // The feature check runs first, so the internet probe happens only when the feature
            // applies; for example, feature applicable but offline gives the plain factory with no
            // adapter.
            if (!giraffeFeature.IsApplicable() || !InternetChecker.CheckInternetConnection())
            {
                return new PackFactory(() => removeBrandingPack);
            }

            // Online with the feature on, the adapter wraps the same pack. Its title comes from
            // DorteTra.WndNameInstallPremiumPack, and it gets a new
            // GiraffeRemoveBrandingPackResourcesProvider plus the premium-pack payment and price
            // providers for its own flow.
            return new GiraffeAdaptedPackFactory(_fvdGiraffeForPremiumPackFeature,
                () => removeBrandingPack, 
                _premiumPackPaymentActicationViewModelFactory, 
                _giraffePremiumPackPaymentFactory,
                DorteTra.WndNameInstallPremiumPack, 
                new GiraffeRemoveBrandingPackResourcesProvider(), 
                _premiumPackPricesProvider,
                _options, 
                _applicationSettings);
        }
    }
}
