/*
 * Tests pack prices, payment links, the payment check, donation links and the free build's limits.
 * Prices are read from a settings string that PackPricesAutonomousRemoteSettings fetches through
 * _servers and caches in a temp folder unique to the test instance. Payment objects turn prices
 * into links, which the Opener records instead of launching. Licence objects check keys against
 * RefusingLicenceServer. Swapping a handler for Unreachable shows each fallback in turn: the
 * cached prices, then the built-in defaults, and the default donation link.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Models;
using Common.Monetization;
using Common.Tools;
using Common.Tools.AutonomousRemoteSettings;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using Common.Tools.LicenseValidation;
using Common.Tools.LicenseValidation.LocalBannedKeyStorage;
using Common.Tools.Web;
using Monetization.Payments;
using Monetization.Payments.DefaultPaymentUriProviders;
using Monetization.Services;
using RalsaBex;
using RalsaBex.Models;
using Stubs.LicenceServer;
using Stubs.VendorServers;
using VideoDownloader.Model.Services;
using VideoDownloader.Models;
using VideoDownloader.Monetization;
using VideoDownloader.Monetization.Packs;
using VideoDownloader.Services;
using VideoDownloader.Services.LicenseKeySetters;
using VideoDownloader.ViewModels.Packs.Factories;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;
using Xunit;
using Packs = VideoDownloader.Models.Packs.Packs;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// Prices, payments and the free build's gates, with the vendor servers' stand-in.
    /// </summary>
    public class MonetizationTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for each test-class instance. xUnit creates one instance per test, so
        /// price caches are never shared between tests.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vd-money-" + Guid.NewGuid().ToString("N"));
        private readonly IEnvironmentProvider _environment = new AlwaysProductionEnvironmentProvider();
        private readonly VendorServersStandIn _servers = new VendorServersStandIn();

        /// <summary>
        /// Throws for every request, so code under test takes its fallback path.
        /// </summary>
        private class Unreachable : HttpClientHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                throw new HttpRequestException("unreachable");
        }

        /// <summary>
        /// Records file names instead of starting processes, so the test can compare the payment
        /// links that were opened.
        /// </summary>
        private class Opener : IProcessStarter
        {
            public readonly List<string> Opened = new List<string>();
            public void Start(string fileName) => Opened.Add(fileName);
        }

        /// <summary>
        /// Raises PopupShown on every ShowIfNeeded without drawing anything.
        /// </summary>
        private class NoPopup : IPresenter
        {
            public event EventHandler PopupShown;
            public void ShowIfNeeded() => PopupShown?.Invoke(this, EventArgs.Empty);
            public void Close() { }
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private static Options NewOptions()
        {
            var options = new Options { LicenseKey = "", SuperSalePackLicenseKey = "", PremiumPackActivated = false, DownloadsGiftObtained = false };
            // As in the licence tests, keeps the Options finalizer from running for this instance.
            GC.SuppressFinalize(options);
            return options;
        }

        /// <summary>
        /// A super-sale checker for production whose status server refuses every key.
        /// </summary>
        private static LicenseChecker SuperSaleChecker() =>
            new LicenseChecker(ValidatorsFactory.CreateSuperSalePackKeyValidator(),
                new LicenceStatusChecker(new ActivationChecker(new SoftwareHashCalculator(), new RefusingLicenceServer()), new AlwaysProductionEnvironmentProvider()),
                new LocalBanKeyChecker(new FvdBuiltInBannedKeyStorage()), "FVD", new LicenseInvalidConditionManyPc());

        /// <summary>
        /// Returns the settings string, cached under the given file name in _folder. Different
        /// names give independent caches.
        /// </summary>
        private string Prices(HttpClientHandler server, string cache) =>
            new PackPricesAutonomousRemoteSettings(new PricesUrlProvider(_environment), Path.Combine(_folder, cache), server).Settings;

        private WebPaymentAnalyticsSender Sender() =>
            new WebPaymentAnalyticsSender(new CustomHttpClient(_servers),
                new ExtendablePaymentParametersBuilder(new PaymentParametersBuilder(new CommonAnalyticsParameters { UserId = "user-1" }, DateTime.Today)), _environment);

        /// <summary>
        /// Served prices replace the premium provider's constructor values for US (short 5.95
        /// rather than 4.95, unlimited 44.95 rather than 39.95), while a DE lookup gets 39.95. With
        /// the server unreachable, the same cache file yields the same string. A fresh cache file
        /// gives null, and then the constructor values and the super-sale defaults 9 and 57 apply.
        /// </summary>
        [Fact]
        public void Prices_FromTheServer_ThenFromItsCache_ElseTheDefaults()
        {
            FvdSubscriptionPricesProvider Premium(string prices, string country) =>
                new FvdSubscriptionPricesProvider(new LegacyPriceExtractor(prices, country, Packs.Premium.ToString()), 4.95M, 19.95M, 39.95M, 19.95M, 50);
            SingleDiscountPriceProvider SuperSale(string prices) =>
                new SingleDiscountPriceProvider(new LegacyPriceExtractor(prices, "US", Packs.SuperSale.ToString()));

            var served = Prices(_servers, "PacksSettings.dat");
            Assert.Equal((5.95M, 24.95M, 44.95M, 22.45M, 50), (Premium(served, "US").GetShortPeriodPrice(), Premium(served, "US").GetLongPeriodPrice(),
                Premium(served, "US").GetUnlimitedPeriodPrice(), Premium(served, "US").GetDiscountPrice(), Premium(served, "US").GetDiscount()));
            Assert.Equal(39.95M, Premium(served, "DE").GetUnlimitedPeriodPrice());
            Assert.Equal((11M, 59M), (SuperSale(served).GetPriceWithDiscount(), SuperSale(served).GetPriceWithoutDiscount()));

            Assert.Equal(served, Prices(new Unreachable(), "PacksSettings.dat"));

            var none = Prices(new Unreachable(), "Other.dat");
            Assert.Null(none);
            Assert.Equal((4.95M, 39.95M, 50), (Premium(none, "US").GetShortPeriodPrice(), Premium(none, "US").GetUnlimitedPeriodPrice(), Premium(none, "US").GetDiscount()));
            Assert.Equal((9M, 57M), (SuperSale(none).GetPriceWithDiscount(), SuperSale(none).GetPriceWithoutDiscount()));
        }

        /// <summary>
        /// The banner shown and then clicked moves the funnel to the form. The PayPal and card
        /// buttons each fire their own event and open a link with the discounted price of 11 USD.
        /// Checking the payment for an address with no purchase reports it not found and stores no
        /// key.
        /// </summary>
        [Fact]
        public void SuperSalePack_FunnelEvents_PaymentsOpenTheirLinks_PaymentCheckUnpaid_NoKeySet()
        {
            var prices = new SingleDiscountPriceProvider(new LegacyPriceExtractor(Prices(_servers, "PacksSettings.dat"), "US", Packs.SuperSale.ToString()));
            var sender = Sender();
            // CreateSuperSalePackFactory's payments.
            var payments = new SuperSalePaymentFactory(
                new PaymentFactory("dortetrasupersale", "dortetrasupersale", prices.GetPriceWithDiscount(), "user-1", sender, _environment,
                    null, new HttpClient(_servers), "en-US"),
                sender, prices.GetPriceWithDiscount(), new DirectContextualCommerceUriProvider(_environment), "US");
            var funnel = new FvdSuperSalePackStateMachine();
            var events = new List<string>();
            funnel.PurchaseFormShownOnMainPageBanner += (s, e) => events.Add("form");
            funnel.PayPalClickedOnSuperSaleWindow += (s, e) => events.Add("paypal");
            funnel.CardClickedOnSuperSaleWindow += (s, e) => events.Add("card");
            var options = NewOptions();
            var opener = new Opener();
            var activation = new PaymentActivationViewModelSuperSalePack(opener, 2,
                new PackPaymentChecker(SuperSaleChecker(), new MailChecker("supersalepack", _environment, DateTime.Today, "1.0", _servers), "fvd"),
                new KeyActivationStatisticsSender(_environment, "fvd", _servers),
                new SuperSalePackLicenseKeySetter(options, new SuperSalePackLicenseManager(options, SuperSaleChecker())), new NoPopup());

            funnel.Fire(SuperSalePackStateMachineTrigger.SuperSaleBannerOnMainWindowShown);
            funnel.Fire(SuperSalePackStateMachineTrigger.UserClickedBannerOnMainPage);
            // The window's first page must be the starting page, whose buttons drive the funnel
            // and the opener.
            var window = new InstallPackMainViewModel(next => new SuperSaleInstallViewModelsFactory(activation, next, opener, payments, funnel,
                prices, "Super sale", options, CultureInfo.InvariantCulture));
            var offer = Assert.IsAssignableFrom<InstallPackStartingViewModel>(window.Current);
            offer.PayPalCommand.Execute(null);
            offer.CardCommand.Execute(null);

            Assert.Equal(new[] { "form", "paypal", "card" }, events);
            Assert.Equal(new[]
            {
                "https://www.paypal.com/cgi-bin/webscr?cmd=_xclick&business=paypal%40payments.example&item_name=dortetrasupersale&amount=11&currency_code=USD&lc=en-US",
                "https://store.vendor.example/dortetrasupersale?price=11&currency=USD&country=US"
            }, opener.Opened);

            activation.Mail = "buyer@mail.example";
            activation.CheckPaymentCommand.Execute(null);
            Assert.True(activation.IsPaymentNotFound);
            Assert.Equal(("", false), (options.SuperSalePackLicenseKey, options.PremiumPackActivated));
            // Every request recorded by _servers has a host ending in .vendor.example.
            Assert.All(_servers.Requests, request => Assert.EndsWith(".vendor.example", request.Host));
        }

        [Fact]
        public void Donation_OpensTheServersLink_OrTheDefaultOneWhenItDoesNotAnswer()
        {
            var donationLink = new Uri("https://www.paypal.com/cgi-bin/webscr?cmd=_donations&business=donations%40vendor.example&amount=2");
            // A 2 USD PayPal payment that takes its link from the server and falls back to
            // DefaultUriProvider.
            ServerSuppliedPayPalPayment Donation(HttpClientHandler server) => new ServerSuppliedPayPalPayment("dravotodonate", 2m, "en-US", Sender(),
                _environment, null, new HttpClient(server), "USD", new DefaultUriProvider(donationLink));

            // When _servers answers, the link comes from it. With Unreachable, the default
            // donation link is used unchanged.
            Assert.Equal("https://www.paypal.com/cgi-bin/webscr?cmd=_xclick&business=paypal%40payments.example&item_name=dravotodonate&amount=2&currency_code=USD&lc=en-US",
                Donation(_servers).GenerateLink());
            Assert.Equal(donationLink.AbsoluteUri, Donation(new Unreachable()).GenerateLink());
        }

        [Fact]
        public void VideoDuration_ALongVideoAsksForTheOffer_NotOnceTheGiftIsObtained()
        {
            var options = NewOptions();
            var gift = new UnlimitedDownloadsGift(options);
            // The gift is not yet obtained and the callback returns false, so only video durations
            // decide the outcome.
            var constraint = new VideoDurationConstraint(options, gift, () => false);

            // A list holding a 4-minute video needs the offer, while a lone 2-minute one does not.
            // After Obtain, even 4 minutes no longer does.
            Assert.True(constraint.NeedToShow(new[] { TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(4) }, duration => duration));
            Assert.False(constraint.NeedToShow(new[] { TimeSpan.FromMinutes(2) }, duration => duration));

            gift.Obtain();
            Assert.False(constraint.NeedToShow(new[] { TimeSpan.FromMinutes(4) }, duration => duration));
        }

        [Fact]
        public void Watermark_OnWithoutAValidLicence()
        {
            var options = NewOptions();
            // The manager's options hold no super-sale key, so the enabled service keeps its
            // watermark. The Disabled instance reports off on its own.
            var service = WatermarkService.Enabled.WithWatermarkFactory(new DefaultWatermarkFactory())
                .WithLicenseManager(new SuperSalePackLicenseManager(options, SuperSaleChecker())).Please();

            Assert.True(service.IsEnabled);
            Assert.False(WatermarkService.Disabled.IsEnabled);
        }
    }
}
