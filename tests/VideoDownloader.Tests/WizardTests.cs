/*
 * Covers the selling wizards as MainModel starts them, plus the speed-limit panel and premium
 * banner that open the premium offer. The constructor builds the whole graph by hand. It uses
 * synchronous executors and a URL opener that only records, and it sends payment and statistics
 * traffic to an in-process vendor server. License checking goes through an activation server that
 * refuses, and a Navigator hands each shown view model to the test's User action. Each test sets
 * User before starting a wizard, so the wizard runs to its end inside the start call, and then
 * checks what was recorded. Activation state lives under the tests' own registry key, which
 * Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Analytics;
using Analytics.Google;
using Common;
using Common.Advertising.Pages.ViewModel;
using Common.Services;
using Common.Statistics;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using Common.Tools.LicenseValidation;
using Common.Tools.LicenseValidation.LocalBannedKeyStorage;
using Microsoft.Win32;
using Monetization.Model;
using Monetization.Packs;
using Monetization.Payments;
using Monetization.Services;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.PackForms;
using Monetization.ViewModels;
using Monetization.Wizards;
using Monetization.Wizards.Downloader;
using Monetization.Wizards.ExitOffer;
using RalsaBex;
using RalsaBex.Models;
using Stubs.LicenceServer;
using Stubs.VendorServers;
using VideoDownloader.Models;
using VideoDownloader.Monetization;
using VideoDownloader.Services;
using VideoDownloader.Services.LicenseKeySetters;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;
using VideoDownloader.ViewModels;
using VideoDownloader.ViewModels.CustomControls;
using VideoDownloader.CustomControls;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// The selling wizards as MainModel starts them. WPF windows don't run here: the navigator
    /// plays the user in the window it is asked to show, then returns as a closed window does.
    /// </summary>
    public class WizardTests : IDisposable
    {
        /// <summary>
        /// Passes in no form. The premium form answers it with the illegal-key message, and the
        /// already-have-key form with the wrong-key instructions.
        /// </summary>
        private const string WellFormedKey = "TEST-0000-0000";
        private const string TestsKey = @"SOFTWARE\Dravoto\WizardTests";

        private readonly IEnvironmentProvider _environment = new AlwaysProductionEnvironmentProvider();
        private readonly VendorServersStandIn _servers = new VendorServersStandIn();
        private readonly CatchingHandler _analyticsHandler = new CatchingHandler();
        private readonly List<Uri> _opened = new List<Uri>();
        private readonly Navigator _navigator = new Navigator();
        /// <summary>
        /// Every key starts empty and the premium pack starts off, so no test begins activated.
        /// </summary>
        private readonly Options _options = new Options { LicenseKey = "", SuperSalePackLicenseKey = "", PremiumPackActivated = false };
        private readonly PremiumPack _premiumPack;
        private readonly IPremiumPackSellingWizardFactory _premiumWizardFactory;
        private readonly MainModel _mainModel;

        private class Opener : IUrlOpener
        {
            private readonly List<Uri> _opened;
            public Opener(List<Uri> opened) { _opened = opened; }
            public void Open(Uri uri) => _opened.Add(uri);
        }

        /// <summary>
        /// Shows nothing: it hands each view model to the user's part, and records it.
        /// </summary>
        internal class Navigator : INavigator
        {
            /// <summary>
            /// Every view model shown, in order, so tests can check which window opened and how
            /// many times.
            /// </summary>
            public readonly List<object> Shown = new List<object>();
            /// <summary>
            /// The default does nothing, so a wizard's window returns at once, as one closed unpaid
            /// would.
            /// </summary>
            public Action<object> User = viewModel => { };
            public void NavigateTo<T>(T viewModel)
            {
                Shown.Add(viewModel);
                User(viewModel);
            }
            public void Close<T>(T viewModel) { }
            public void Close(Type viewModel) { }
            public void CloseByInstance(object viewModel) { }
        }

        public WizardTests()
        {
            // Keeps the finalizer of this Options instance from running later in the run.
            GC.SuppressFinalize(_options);
            // Analytics go through _analyticsHandler, whose captured forms the conversion test
            // searches.
            var analytics = new global::Analytics.Analytics(false, new IAnalyticsSender[] { new FvdGoogleAnalyticsSender(new HttpClient(_analyticsHandler), "client-1") });
            // Accepts the formats of both the premium and the super sale pack.
            var checker = Checker(ValidatorsFactory.CreateValidatorsCollection(ValidatorsFactory.CreatePremiumPackKeyValidator(), ValidatorsFactory.CreateSuperSalePackKeyValidator()));
            var regedit = new Regedit(Hive.CurrentUser, TestsKey);
            // The pack's activation is kept under the tests' key, in the value
            // PremiumPackActivated.
            _premiumPack = new PremiumPack(new LicenseStorage(regedit, "PremiumPackActivated"), checker);
            var sender = new WebPaymentAnalyticsSender(new HttpClient(_servers),
                new ExtendablePaymentParametersBuilder(new PaymentParametersBuilder(new CommonAnalyticsParameters(), DateTime.Today)), _environment);
            var payPal = new PayPalSystem(new SyncExecutor(), new Opener(_opened), new PayPalLinkGenerator(_environment, analytics, new HttpClient(_servers), "en-US"), sender);
            var card = new FastSpringSystem(new SyncExecutor(), new Opener(_opened), new FvdFastSpringContextualCommerceLinkGenerator("US", sender, _environment), sender);
            var currency = new OfferCurrencyProvider("US");
            // The links checked below show the first offer at 19.95 and the last at 39.95.
            var prices = new FvdSubscriptionPricesProvider(new LegacyPriceExtractor(null, "US", "Premium"), 4.95M, 19.95M, 39.95M, 19.95M, 50);
            var notify = new NotifyDialogShowerFactory();
            var statistics = new KeyActivationStatisticsSender(_environment, "fvd", _servers);
            var reactivate = new ReactivateKeyService(_environment, _servers);
            var texts = new KeyValidationTextProvider(DorteTra.TbThanks);
            // Builds one premium selling factory per forms text provider. All of them share the
            // pack, navigator, payment systems, checker and prices.
            IPremiumPackSellingWizardFactory Selling(IPackFormsTextProvider forms) => new PremiumPackSellingWizardFactory(_premiumPack, _navigator, currency, texts,
                checker, notify.CreateNotifyDialogShower(null), new SyncExecutor(), statistics, payPal, card, forms, new PremiumPackFeaturesTextProvider(),
                reactivate, new FvdGiraffeCondition(), new UnlimitedDownloadsGift(_options), analytics, null, new FvdPackOffersFactory(currency), prices, prices);
            var premiumManager = new PremiumPackLicenseManager(_options, checker, new StatisticsCollectorBuilder(Guid.Empty).GetCollector(), () => { });
            var superSaleManager = new SuperSalePackLicenseManager(_options, Checker(ValidatorsFactory.CreateSuperSalePackKeyValidator()));
            var keyValidator = ValidatorsFactory.CreateCompositeValidator(new Dictionary<IValidator, string>
            {
                { ValidatorsFactory.CreatePremiumPackKeyValidator(), "Premium Pack" }, { ValidatorsFactory.CreateSuperSalePackKeyValidator(), "Super Sale Pack" }
            });
            var alreadyHaveKey = new AlreadyHaveKeyWizardFactory(_navigator, analytics, reactivate, statistics, Checker(keyValidator),
                new PremiumPackLicenseKeySetter(_options, premiumManager), new ActivatedKeysProvider(premiumManager, superSaleManager), keyValidator,
                new FvdApplicationShortNameProvider(), new AlreadyHaveKeyTextProvidersFactory(), notify, new LastKeyActivationInfoSetter(regedit));
            var exitOffer = new FvdPackThroughExitOfferSellingWizardFactory(_premiumPack, Products.Unlimited, analytics, _navigator, new ExitOfferPriceProvider(),
                currency, texts, checker, notify.CreateNotifyDialogShower(null), new SyncExecutor(), statistics, payPal, card, reactivate,
                new ExitOfferEventsFactory(global::Analytics.Events.KingLevel.App.Facebook));
            _premiumWizardFactory = Selling(new PremiumPackFormsTextProvider());
            // Three selling factories, in the order premium, remove-branding and conversion, then
            // the exit offer and the already-have-key wizard.
            _mainModel = new MainModel(analytics, _options, _premiumWizardFactory, Selling(new FvdRemoveBrandingPackFormsTextProvider()),
                Selling(new PremiumConversionPackFormsTextProvider()), exitOffer, alreadyHaveKey);
        }

        private class FvdGiraffeCondition : Common.Features.IBusinessFeature
        {
            /// <summary>
            /// Always false, so this business condition never applies in these wizards.
            /// </summary>
            public bool IsApplicable() => false;
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(TestsKey, false);
        }

        /// <summary>
        /// Every checker shares the same refusing activation chain and built-in banned-key list;
        /// only the format validator differs.
        /// </summary>
        private LicenseChecker Checker(IValidator validator) =>
            new LicenseChecker(validator, new LicenceStatusChecker(new ActivationChecker(new SoftwareHashCalculator(), new RefusingLicenceServer()), _environment),
                new LocalBanKeyChecker(new FvdBuiltInBannedKeyStorage()), "FVD", new LicenseInvalidConditionManyPc());

        [Fact]
        public void PremiumOffer_PaymentsOpenTheirLinks_AKeyIsRefused_ClosingCompletes()
        {
            string message = null;
            var completed = 0;
            _navigator.User = viewModel =>
            {
                // Subscribed inside User because the wizard exists only once navigation starts.
                // Completed then fires once, when User returns.
                _mainModel.PremiumPackSellingWizard.Completed += () => completed++;
                var form = Assert.IsType<PackStateViewModel>(viewModel);
                // The first offer pays through one system and the last by card. Each opens its
                // link through the recording opener, in that order.
                form.Offers.First().PayPalCommand.Execute(null);
                form.Offers.Last().CardCommand.Execute(null);
                form.LicenseKey = WellFormedKey;
                form.ActivateKeyCommand.Execute(null);
                message = form.Message;
            };

            _mainModel.ShowPremiumOffer();

            Assert.Equal(new[]
            {
                "https://www.paypal.com/cgi-bin/webscr?cmd=_xclick&business=paypal%40payments.example&item_name=premium-oneyear&amount=19.95&currency_code=USD&lc=en-US",
                "https://store.vendor.example/premium-unlimited?price=39.95&currency=USD&country=US"
            }, _opened.Select(uri => uri.AbsoluteUri));
            Assert.Equal(global::Monetization.Resources.Monetization.IllegalKeyMessage, message);
            Assert.False(_premiumPack.IsActivated);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void PremiumConversionOffer_EventSent_RestoredWhenEndedUnpaid()
        {
            var restored = 0;

            // With the default User, the form closes unpaid at once. The restore callback then
            // runs once and a show event labelled MP3 is sent.
            _mainModel.ShowPremiumConversionOffer("MP3", () => restored++);

            Assert.Equal(1, restored);
            Assert.Contains(_analyticsHandler.Forms, form => form.Contains("ea=show_purchase_form&el=MP3"));
            Assert.IsType<PackStateViewModel>(Assert.Single(_navigator.Shown));
        }

        [Fact]
        public void ExitOffer_Declined_RunsTheCallbackOnce()
        {
            // Declining the exit offer must run the callback exactly once.
            _navigator.User = viewModel => Assert.IsType<ExitOfferStateViewModel>(viewModel).DeclineCommand.Execute(null);
            var calls = 0;

            _mainModel.ShowKingLevelOffer(() => calls++);

            Assert.Equal(1, calls);
        }

        [Fact]
        public void AlreadyHaveKey_EmptyAndMalformedKeysGetTheirTexts_AWellFormedKeyIsRefused()
        {
            var messages = new List<string>();
            _navigator.User = viewModel =>
            {
                var form = Assert.IsType<AlreadyHaveKeyViewModel>(viewModel);
                // An empty key, a malformed one and a well-formed one, each answered with its own
                // message.
                foreach (var key in new[] { "", "not a key", WellFormedKey })
                {
                    form.LicenseKey = key;
                    form.ActivateKeyCommand.Execute(null);
                    messages.Add(form.Message);
                }
            };

            _mainModel.ShowAlreadyHaveKeyView();

            Assert.Equal(new[] { DorteTra.ActivateKeyWindowEmptyKeyMessage, global::Monetization.Resources.Monetization.IllegalKeyMessage,
                DorteTra.ActivateKeyWindowWrongKeyInstructionsMessage }, messages);
            // No key is stored and the pack stays off.
            Assert.Equal(("", false), (_options.LicenseKey, _options.PremiumPackActivated));
        }

        [Fact]
        public void SpeedLimit_AFreeSpeedIsApplied_APremiumSpeedOpensTheOfferAndKeepsTheFreeSpeed()
        {
            // The manager is built on the UI thread, and its dispatcher is set so its work goes
            // there.
            var manager = UiThread.Run(() => new DownloadManager(UserSettings.Instance, _options));
            manager.InitializeDispatcher(UiThread.Dispatcher);
            var limits = new SpeedLimitViewModel(manager, _options, new SpeedLimitPremiumPackPresenter(_premiumWizardFactory, _options), null, true);

            // "200" is a free speed: it is applied and no offer opens.
            limits.SelectedSpeed = limits.SpeedLimitItemSource.Single(speed => speed.Name == "200");
            Assert.Empty(_navigator.Shown);
            Assert.Equal("200", manager.MaxSpeedString);

            // "8192" is a premium speed: it opens the premium offer. That offer closes unpaid at
            // once, so 200 is kept.
            limits.SelectedSpeed = limits.SpeedLimitItemSource.Single(speed => speed.Name == "8192");

            Assert.IsType<PackStateViewModel>(Assert.Single(_navigator.Shown));
            Assert.Equal("200", manager.MaxSpeedString);
        }

        [Fact]
        public void SpeedLimit_TheSeparatorIsRefused_InThePanelAndTheOptions_TheSpeedStaysAndNoOfferOpens()
        {
            var manager = UiThread.Run(() => new DownloadManager(UserSettings.Instance, _options));
            manager.InitializeDispatcher(UiThread.Dispatcher);
            var presenter = new SpeedLimitPremiumPackPresenter(_premiumWizardFactory, _options);
            var limits = new SpeedLimitViewModel(manager, _options, presenter, null, true);
            limits.SelectedSpeed = limits.SpeedLimitItemSource.Single(speed => speed.Name == "200");
            var options = new OptionsViewModel(UserSettings.Instance, _options, manager, presenter, null, () => { },
                new ApplicationSettings(ApplicationSettings.ApplicationType.Release), true);

            // The entry with an empty name is the list's separator. Both the panel and the options
            // refuse it, keep 200 and open no offer.
            limits.SelectedSpeed = limits.SpeedLimitItemSource.Single(speed => speed.Name == "");
            options.SelectedSpeed = options.LimitSpeeds.Single(speed => speed.Name == "");

            Assert.Equal(("200", "200"), (manager.MaxSpeedString, options.SelectedSpeed.Name));
            Assert.Empty(_navigator.Shown);
        }

        [Fact]
        public void PremiumBanner_ShownHidesTheLearnMoreLinks_AClickOpensThePremiumOffer()
        {
            var premiumPage = new PremiumPackPageViewModel();
            var crossPage = new CrossAdvertisingPageViewModel();
            // A visible banner hides the learn-more links on both pages.
            var banner = new PremiumPackBannerViewModel(premiumPage, crossPage, "pt-BR", _premiumWizardFactory) { IsVisible = true };
            Assert.False(premiumPage.IsLearnMoreVisible || crossPage.IsLearnMoreVisible);

            // A click opens the premium offer through the shared factory and navigator.
            banner.ClickCommand.Execute(null);

            Assert.IsType<PackStateViewModel>(Assert.Single(_navigator.Shown));
        }
    }
}
