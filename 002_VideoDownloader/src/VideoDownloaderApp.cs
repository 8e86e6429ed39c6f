/*
 * Builds the whole downloader program at startup and, in normal mode, shows its main window. A
 * launch method picks normal or integration mode. Compose then runs, in the background for normal
 * mode or on the caller's thread otherwise. It wires registry data, culture, analytics, license
 * checkers and managers, split tests, selling wizards, payments and the download manager into
 * MainModel and MainViewModel. Steps that touch WPF objects are sent to the UI thread and waited
 * for. Helpers assign fields that later helpers read, so the call order inside Compose matters;
 * statics hold the service host, the mutex and the super sale state machine.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using Analytics;
using Analytics.Events.Common;
using Analytics.Events.FVC.SplitTests.YouTubeParsingLibraryUsage;
using Analytics.Events.FVD;
using Analytics.Events.KingLevel;
using Common;
using Common.Experiments.RemoteDistribution;
using Common.Experiments.Tools;
using Common.Features;
using Common.Mediator;
using Common.Models;
using Common.Models.Packs;
using Common.Services;
using Common.Statistics;
using Common.Tools;
using Common.Tools.AutonomousRemoteSettings;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using ILicenseChecker = Common.Tools.License.ILicenseChecker;
using Common.Tools.LicenseValidation;
using Common.Tools.LicenseValidation.LocalBannedKeyStorage;
using Common.Tools.SplashScreen;
using Common.Tools.Web;
using DownloaderCommon;
using FmHtmlParser;
using FmUpdater;
using RalsaBex;
using RalsaBex.Models;
using GAnalytics;
using GAnalytics.Common;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;
using Monetization.Model;
using Monetization.Packs;
using Monetization.Payments;
using Monetization.Payments.DefaultPaymentUriProviders;
using Monetization.Payments.PriceProvidersInterfaces;
using Monetization.Services;
using Monetization.Services.Giraffe;
using Monetization.Services.ReactivateKey;
using Monetization.Services.TextProviders;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.PackForms;
using Monetization.Services.TextProviders.PackInstalled;
using Monetization.ViewModels;
using Monetization.Wizards;
using Monetization.Wizards.Downloader;
using Monetization.Wizards.ExitOffer;
using NLog;
using SharpRaven;
using SharpRaven.Data;
using SplitTesting;
using SplitTesting.Tests;
using Toggling;
using VideoDownloader.Features;
using VideoDownloader.Model;
using VideoDownloader.Model.Services;
using VideoDownloader.Monetization;
using VideoDownloader.Monetization.Packs;
using VideoDownloader.Models;
using VideoDownloader.Models.Packs;
using VideoDownloader.Models.PremiumSpeed;
using VideoDownloader.Services;
using VideoDownloader.Services.LicenseKeySetters;
using VideoDownloader.Services.UpdateWindow;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;
using VideoDownloader.Tools;
using VideoDownloader.ViewModels;
using VideoDownloader.Views;
using Options = RalsaBex.Models.Options;
using VideoDownloader.Views.Gift;
using VideoDownloader.Views.Packs;


namespace VideoDownloader
{
    /// <summary>
    /// An instance keeps its collaborators from the constructor and does all further setup when a
    /// launch method calls Compose; MainModel and MainViewModel are only set after that.
    /// </summary>
    public class VideoDownloaderApp
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static so the static CloseHostConnection can reach it; set near the end of Compose and
        /// closed when the ApplicationClosing message arrives.
        /// </summary>
        private static ServiceHost _serviceHost;
        /// <summary>
        /// Static and not released anywhere in this class; holding the reference keeps the named
        /// mutex owned for the program's life.
        /// </summary>
        private static Mutex _workingMutex;

        /// <summary>
        /// Set by SetCulture, falling back to the invariant culture; read later by the super sale
        /// pack, so SetCulture must run before InitializeSellingWizardFactory.
        /// </summary>
        private static CultureInfo _culture;
        /// <summary>
        /// Read from the local machine registry in Compose; the payment parameters builder and the
        /// super sale payment checker both take it, so both are built after that read.
        /// </summary>
        private DateTime _installationDate;
        /// <summary>
        /// The FileVersion registry value, passed on to the super sale payment checker.
        /// </summary>
        private string _version;
        /// <summary>
        /// Static and created by CreateSuperSalePackStateMachine; CreateSuperSalePackFactory and
        /// the main view model both receive this instance, so it must exist before
        /// InitializeSellingWizardFactory runs.
        /// </summary>
        private static FvdSuperSalePackStateMachine _fvdSuperSalePackSalesStateMachine;

        /// <summary>
        /// This and the collectors below are filled by InitializeStatisticCollectors and handed on
        /// to the main view model.
        /// </summary>
        private UsageStatisticsSitesSender _usageStatisticsSitesSender;
        private GAnalyticsCategorizedCollector _collectorUseStat;
        private GAnalyticsCategorizedCollector _googleAnalyticsPremiumPackCollector;
        private GAnalyticsCategorizedCollector _googleAnalyticsSpeedOptionsCollector;
        private AnalyticsCollectorBase _removeBrandingAnalyticsCollector;
        /// <summary>
        /// Created in Compose before the split tests start, because the SplitTestInitialized
        /// handler appends each test's group to it and the lazy payment sender captures it on first
        /// use.
        /// </summary>
        private IExtendablePaymentParametersBuilder _paymentParametersBuilder;

        /// <summary>
        /// Created on the UI thread only in normal mode; it stays null in integration mode, which
        /// is why every view step checks the launch type.
        /// </summary>
        private MainView _view;
        /// <summary>
        /// The same object is also published as Options.Instance and passed under both names.
        /// </summary>
        private Options _options;
        /// <summary>
        /// Aggregates the premium and super sale key setters; the premium pack's Activated handler
        /// and the already-have-key wizard set keys through it.
        /// </summary>
        private ILicenseKeySetter _licenseKeySetter;

        /// <summary>
        /// Fallback size in device-independent units, used by SetViewSize when a stored dimension
        /// fails ValidDimension.
        /// </summary>
        private readonly Size _defaultSize = new Size(895, 560);

        /// <summary>
        /// Fixed donation address, wrapped in a DefaultUriProvider for the donation payment built
        /// in Compose.
        /// </summary>
        public string DonationDefaultLink =>
            "https://www.paypal.com/cgi-bin/webscr?cmd=_donations&business=donations%40vendor.example&item_name=DRAVOTO+Donation&amount=2&lc=US&no_shipping=1&currency_code=USD";

        /// <summary>
        /// Current-user registry key where the split test variant storage keeps its chosen groups.
        /// </summary>
        private const string ExperimentsRegeditPath = @"SOFTWARE\Dravoto\DorteTra\Content";

        private readonly ApplicationSettings _applicationSettings;
        private readonly GeoIpDataGetter _geoIpDataGetter;
        private readonly IRegedit _regeditCurrentUser;
        private readonly IAnalytics _analytics;
        private readonly IEnvironmentProvider _environmentProvider;

        /// <summary>
        /// Normal shows the window and runs startup off the UI thread; IntegrationScenario creates
        /// no windows and runs every step synchronously on the caller's thread.
        /// </summary>
        private enum LaunchType
        {
            Normal,
            IntegrationScenario
        }

        /// <summary>
        /// Set by the public launch methods before Launch; read throughout to choose threads,
        /// executors and whether views exist.
        /// </summary>
        private LaunchType _launchType = LaunchType.Normal;
        private readonly HttpClientHandler _httpClientHandler;
        private readonly INotifyDialogShowerFactory _notifyDialogShowerFactory;
        private readonly INavigatorFactory _navigatorFactory;
        private readonly RavenClient _ravenClient;
        private readonly IUrlOpener _urlOpener;

        private IReactivateKeyService _reactivateKeyService;

        /// <summary>
        /// Several payment objects and link generators share this single sender instance through
        /// Value.
        /// </summary>
        public Lazy<IWebPaymentAnalyticsSender> WebPaymentAnalyticsSender { get; }

        /// <summary>
        /// These wizard factory fields are all set in InitializeSellingWizardFactory and read when
        /// Compose builds MainModel and MainViewModel.
        /// </summary>
        private IPremiumPackSellingWizardFactory _premiumPackSellingWizardFactory;
        private IPremiumPackSellingWizardFactory _removeBrandingPackSellingWizardFactory;
        private IPremiumPackSellingWizardFactory _premiumConversionPackSellingWizardFactory;
        private IPackThroughExitOfferSellingWizardFactory _premiumPackThroughKingLevelSellingWizardFactory;
        private IAlreadyHaveKeyWizardFactory _alreadyHaveKeyWizardFactory;
        /// <summary>
        /// The country read from the GeoIP remote settings in Compose; the currency provider, the
        /// FastSpring link generator and the super sale payment all use it, so it is set before
        /// InitializeSellingWizardFactory.
        /// </summary>
        private string _geoIpCountry;
        private Common.Models.Packs.IPack _superSalePack;
        /// <summary>
        /// Set by CreateSuperSalePackFactory; Compose takes the pack it produces.
        /// </summary>
        private IPackFactory _superSalePackFactory;

        /// <summary>
        /// Filled by the SplitTestInitialized handler; SendStartupAnalytics reports each entry's
        /// current group.
        /// </summary>
        private readonly List<ISplitTest> _addedSplitTests = new List<ISplitTest>();

        /// <summary>
        /// Stores collaborators; four of them are null-checked and throw ArgumentNullException at
        /// once, the rest are kept as given. The user agent value is set from the current
        /// application and targeted version here, on construction rather than on launch.
        /// </summary>
        public VideoDownloaderApp(
            ApplicationSettings applicationSettings,
            GeoIpDataGetter geoIpDataGetter,
            IRegedit regeditCurrentUser,
            IEnvironmentProvider environmentProvider,
            IAnalytics analytics,
            IUrlOpener urlOpener,
            HttpClientHandler httpClientHandler,
            INotifyDialogShowerFactory notifyDialogShowerFactory,
            INavigatorFactory navigatorFactory,
            RavenClient ravenClient)
        {
            _applicationSettings = applicationSettings;
            _geoIpDataGetter = geoIpDataGetter ?? throw new ArgumentNullException(nameof(geoIpDataGetter));
            _regeditCurrentUser = regeditCurrentUser ?? throw new ArgumentNullException(nameof(regeditCurrentUser));
            _environmentProvider = environmentProvider;
            _analytics = analytics;
            _urlOpener = urlOpener ?? throw new ArgumentNullException(nameof(urlOpener));
            _httpClientHandler = httpClientHandler ?? throw new ArgumentNullException(nameof(httpClientHandler));
            _notifyDialogShowerFactory = notifyDialogShowerFactory;
            _navigatorFactory = navigatorFactory;
            _ravenClient = ravenClient;
            // One sender for the program's life; it reads the payment parameters when first used.
            WebPaymentAnalyticsSender = new Lazy<IWebPaymentAnalyticsSender>(() =>
                new WebPaymentAnalyticsSender(new CustomHttpClient(_httpClientHandler), _paymentParametersBuilder, _environmentProvider));
            ProgramIdentificatorHandler.SetUserAgentValue(_applicationSettings.CurrentApplication.ToString(), _applicationSettings.TargetedVersion);
        }

        /// <summary>
        /// Compose runs through ExecuteInSuitableThread, so in normal mode LaunchNormal returns
        /// before startup has finished.
        /// </summary>
        private void Launch()
        {            
            ExecuteInSuitableThread(Compose);
        }

        /// <summary>
        /// Chooses how Compose runs from _launchType, which the launch methods set first.
        /// </summary>
        private void ExecuteInSuitableThread(Action action)
        {
            if (_launchType == LaunchType.Normal)
            {
                // A long-running task keeps the slow startup off the UI thread. On failure the
                // continuation rethrows on the UI thread with the first inner exception attached,
                // so a startup error surfaces as an unhandled UI exception instead of staying
                // inside the faulted task.
                System.Threading.Tasks.Task.Factory.StartNew(action, System.Threading.Tasks.TaskCreationOptions.LongRunning)
                    .ContinueWith(t => RunInUiThread(() => { throw new Exception("Error on App startup", t.Exception?.InnerException); }),
                        System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                // Integration mode runs on the caller's thread, so exceptions reach the caller
                // directly.
                action();
            }
        }

        /// <summary>
        /// Runs the action on the UI thread and blocks until it has finished, so values it assigns,
        /// such as _view, MainModel or the mutex flag, are visible to the following steps. In
        /// integration mode the dispatcher is not used and the action runs inline.
        /// </summary>
        private void RunInUiThreadSync(Action action)
        {
            if (_launchType == LaunchType.IntegrationScenario)
            {
                action();
                return;
            }
            RunInUiThread(action).WaitOne();
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the action has already run and the event is already
        /// set when the handle is returned. If the action throws, Invoke rethrows on the calling
        /// thread and the event is never set.
        /// </summary>
        private WaitHandle RunInUiThread(Action action)
        {
            ManualResetEvent ev = new ManualResetEvent(false);
            Application.Current.Dispatcher.Invoke(new Action(
                () =>
                {
                    action();
                    ev.Set();
                }));
            return ev;
        }

        /// <summary>
        /// Fields assigned by the helper calls here are read by helpers called later, so moving a
        /// step can leave a later one with a null field; each dependency is noted at its step.
        /// </summary>
        public void Compose()
        {
            // First, so _culture is ready for the super sale pack and the thread cultures are set
            // before any view is created.
            SetCulture();

            // The same key also backs the branding, premium conversion and pop-on-exit features
            // below.
            var activationRegedit = new Regedit(Hive.LocalMachine, @"SOFTWARE\Dravoto\DorteTra\SystemSettings");
            using (var readonlyRegistrySession = activationRegedit.OpenReadonlySession())
            {
                // The stored install time stamp, read with a default when the value is absent,
                // becomes the installation date through the provider.
                var timeStampProvider = new InstallationTimeStampProvider(readonlyRegistrySession.GetValue("InstallationTimeStamp", string.Empty),
                                                                           new FolderInfoService());
                _installationDate = timeStampProvider.GetDateTime();
                // Read without a default, unlike the time stamp above.
                _version = readonlyRegistrySession.GetValue("FileVersion");
            }
            
            #region View
            // Only normal mode has a window; it is created on the UI thread because WPF objects
            // belong to the thread that creates them.
            if (_launchType == LaunchType.Normal)
            {
                RunInUiThreadSync(() => { _view = new MainView(_applicationSettings); });
            }
            #endregion

            // Localizable description attributes read their text from the program's resource
            // manager from here on.
            LocalizableDescriptionAttribute.ResourceManager = DorteTra.ResourceManager;

            // Read once; the same value goes into the analytics parameters and, through a closure,
            // into the GeoIP remote settings.
            var country = _geoIpDataGetter.CurrentCountry;
            // These parameters feed the payment parameters builder created further down.
            var analyticsParameter = new CommonAnalyticsParameters
            {
                UserId = _applicationSettings.UserID.ToString(),
                SessionId = _applicationSettings.SessionId.ToString(),
                CohortDay = _applicationSettings.Cohort,
                CohortWeek = _applicationSettings.CohortWeek,
                Language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
                Country = country,
                Region = _geoIpDataGetter.GeoData.Region,
                City = _geoIpDataGetter.GeoData.City,
                AppVersion = _applicationSettings.Version,
                OsVersion = FriendlyOsVersion.VersionString,
                ShortAppName = _applicationSettings.CurrentApplicationShortName.ToLower()
            };
            #region Options

            // The new options become the shared Options.Instance before any license manager or
            // feature reads them.
            _options = new Options();
            Options.Instance = _options;

            // Cache file for the pack price remote settings.
            var cachedSettingsFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"DorteTra\Cache\PacksSettings.dat");

            // One status checker is shared by the premium, super sale and already-have-key license
            // checkers.
            var premiumPackLicenceStatusChecker = new LicenceStatusChecker(new ActivationChecker(new SoftwareHashCalculator(), _httpClientHandler), _environmentProvider);

            var premiumPackLicenseInvalidCondition = new LicenseInvalidConditionManyPc();
            // The premium pack checker accepts keys of either the premium or the super sale
            // format; both go through the same status check, the built-in local ban list and the
            // same LicenseInvalidConditionManyPc instance.
            var premiumPackLicenseChecker = new LicenseChecker(
                ValidatorsFactory.CreateValidatorsCollection(ValidatorsFactory.CreatePremiumPackKeyValidator(), ValidatorsFactory.CreateSuperSalePackKeyValidator()),
                premiumPackLicenceStatusChecker,
                new LocalBanKeyChecker(new FvdBuiltInBannedKeyStorage()), "FVD", premiumPackLicenseInvalidCondition);

            // Statistics collector keyed by user ID, using the premium pack sender and
            // deactivation info.
            var premiumPackStatisticCollector = new StatisticsCollectorBuilder(_applicationSettings.UserID).WithStatisticsSender(StatisticsSenders.Instance.PremiumPack(_applicationSettings))
                                                                                                           .SetPremiumPackDeactivationInfo()
                                                                                                           .GetCollector();

            // Passed to the license manager, which decides when to call it; it broadcasts
            // RefreshPremiumPackLicence to every mediator colleague registered for it.
            Action BeforeLicenseRefreshed = delegate
            {
                Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.RefreshPremiumPackLicence);
            };
            var premiumPackLicenseManager = new PremiumPackLicenseManager(_options,
                premiumPackLicenseChecker,
                premiumPackStatisticCollector,
                BeforeLicenseRefreshed);

            var premiumPackLicenseKeySetter = new PremiumPackLicenseKeySetter(_options, premiumPackLicenseManager);

            // Unlike the premium checker, this one validates super sale keys only.
            var superSalePackLicenseChecker = new LicenseChecker(
                ValidatorsFactory.CreateSuperSalePackKeyValidator(),
                premiumPackLicenceStatusChecker,
                new LocalBanKeyChecker(new FvdBuiltInBannedKeyStorage()), "FVD", premiumPackLicenseInvalidCondition);

            var superSalePackLicenseManager = new SuperSalePackLicenseManager(_options, superSalePackLicenseChecker);

            var superSalePackLicenseKeySetter = new SuperSalePackLicenseKeySetter(_options, superSalePackLicenseManager);

            // One accessor per pack pairs its checker with its key setter; the aggregated setter
            // built from them is what the rest of the program uses to set a key.
            var licenseAccessors = new List<ILicenseAccessor>
            {
                new LicenseAccessor(premiumPackLicenseChecker, premiumPackLicenseKeySetter),
                new LicenseAccessor(superSalePackLicenseChecker, superSalePackLicenseKeySetter)
            };

            _licenseKeySetter = new AggregatedLicenseKeySetter(licenseAccessors);

            // These three features read the local machine key opened above together with the
            // options.
            var brandingFeature = new BrandingFeature(activationRegedit, _options);
            var premiumConvertionFeature = new PremiumConversionFeature(activationRegedit, _options);
            var popOnExitInFvdFeature = new PopOnExitInFvdFeature(activationRegedit, _options);
            #endregion

            #region PremiumPack Features

            // Must be assigned before InitializeSplitTests, whose handler appends to it, and
            // before the first WebPaymentAnalyticsSender.Value, which captures it.
            _paymentParametersBuilder = new ExtendablePaymentParametersBuilder(
                new PaymentParametersBuilder(analyticsParameter, _installationDate));

            var experimentsRegedit = new Regedit(Hive.CurrentUser, ExperimentsRegeditPath);
            // Runs after the builder exists; it does nothing when either free toggle disables
            // experiments.
            InitializeSplitTests(experimentsRegedit);

            // Both helpers fill fields read later: the collectors go to the main view model, the
            // state machine to the super sale pack and the view model.
            InitializeStatisticCollectors();
            CreateSuperSalePackStateMachine();
            #endregion

            var userSettings = UserSettings.Instance;
            var cultureName = _applicationSettings.Culture;
            // Built before InitializeSellingWizardFactory, because every wizard factory takes
            // _reactivateKeyService.
            _reactivateKeyService = new ReactivateKeyServiceFactory()
                .WithAnalytics(_analytics)
                .WithEnvironment(_environmentProvider)
                .Create();

            var unlimitedDownloadsGift = new UnlimitedDownloadsGift(_options);
            // The automation flag is read through a lambda, so the constraint sees its current
            // value at each check instead of the value at startup.
            var videoDurationConstraint = new VideoDurationConstraint(
                _options,
                unlimitedDownloadsGift,
                () => userSettings.IsAutomationEnabled);
            // The country is passed as a lambda over the local read above; the settings are cached
            // in the user's local application data.
            var geoIpRemoteSettings = new GeoIpAutonomousRemoteSettings(
                    () => country,
                    System.IO.Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        @"DorteTra\Cache\GeoIP.dat"));
            // Read once and kept; every later country-dependent object uses this copy.
            _geoIpCountry = geoIpRemoteSettings.Settings;

            #region PackRegistry

            var packRegistry = new PackRegistry();

            // Activation state is stored under the current-user value PremiumPackActivated.
            var premiumPack = new PremiumPack(new LicenseStorage(_regeditCurrentUser, "PremiumPackActivated"), premiumPackLicenseChecker);
            // Handlers run in subscription order: the key is set through the aggregated setter
            // first, then the activation time is recorded.
            premiumPack.Activated += pack => { _licenseKeySetter.SetLicenseKey(pack.GetLicense().Key); };
            packRegistry.AddPack(premiumPack);

            // Remote pack prices, cached in the file chosen above.
            var packPricesRemoteSettings = new PackPricesAutonomousRemoteSettings(new PricesUrlProvider(_environmentProvider), cachedSettingsFile);

            var lastKeyActivationInfoSetter = new LastKeyActivationInfoSetter(_regeditCurrentUser);
            premiumPack.Activated += _ => { lastKeyActivationInfoSetter.SetLastKeyActivationTime(); };
            #endregion

            #region SpecialOffer and Giraffe handling

            var giraffeForPremiumPackConditionFeature = new FvdGiraffeFeature(_geoIpCountry);
            // Evaluated at each check, left to right with short-circuit: a valid premium license
            // returns false at once, so the internet check only runs for unlicensed users.
            // Example: unlicensed, online and feature applicable gives true.
            var giraffeForPremiumPackDisplayCondition = new FvdGiraffeDisplayCondition(() =>
                !premiumPackLicenseManager.EnsureLicenseIsValid() &&
                InternetChecker.CheckInternetConnection() &&
                giraffeForPremiumPackConditionFeature.IsApplicable());

            #endregion // SpecialOffer and Giraffe handling

            // The navigator must exist before the wizard factories, which all take it.
            var navigator = CreateNavigator();
            // Sets the five wizard factory fields and _superSalePackFactory; it needs
            // _geoIpCountry, _reactivateKeyService, _licenseKeySetter, _culture and the state
            // machine to be set already.
            InitializeSellingWizardFactory(
                navigator,
                packPricesRemoteSettings,
                geoIpRemoteSettings,
                packRegistry,
                premiumPackLicenseChecker,
                giraffeForPremiumPackDisplayCondition,
                unlimitedDownloadsGift,
                premiumPackLicenseManager,
                superSalePackLicenseManager,
                premiumPackLicenceStatusChecker,
                superSalePackLicenseChecker,
                superSalePackLicenseKeySetter,
                cultureName);

            // The pack gets a UrlOpener for failed installs and is later shared with the main view
            // model.
            _superSalePack = _superSalePackFactory.CreatePack().WithInstallFailedUrlOpenerHandler(new UrlOpener());

            // Without an activated premium pack, download limits may be lowered by the
            // deceleration toggle and a premium speed is reset.
            if (!_options.PremiumPackActivated)
            {
                if (Configuration.IsEnabled<DecelerationConfigToggle>())
                {
                    // Both limits drop to one when the toggle is on; with it off the stored limits
                    // stay.
                    userSettings.MaxDownloads = 1;
                    userSettings.MaxDownloadsInPlaylist = 1;
                }

                var premiumSpeedChecker = new PremiumSpeedChecker();
                // A stored -1 is the unlimited speed, which the checker knows as 0.
                if (premiumSpeedChecker.IsPremiumSpeed(userSettings.MaxDownloadSpeed == -1 ? 0 : userSettings.MaxDownloadSpeed))
                {
                    // Example: a stored speed the checker counts as premium is replaced by
                    // DownloadManager.DefaultSpeed; any other speed is kept.
                    userSettings.MaxDownloadSpeed = DownloadManager.DefaultSpeed;
                }
            }

            // Built after the adjustments above, which were written to the same settings object it
            // receives.
            var downloadManager = new DownloadManager(userSettings, _options);

            var removeBrandingEmergenceDeterminator = new RemoveBrandingEmergenceDeterminator(userSettings, premiumConvertionFeature, brandingFeature);

            // The donation payment uses a fixed amount of 2 in USD, with the donation link above
            // as its default address.
            var donationPaymentProvider = new DefaultUriProvider(new Uri(DonationDefaultLink));
            var donationPayment = new ServerSuppliedPayPalPayment(
                "dravotodonate",
                2m,
                _applicationSettings.Culture,
                WebPaymentAnalyticsSender.Value,
                _environmentProvider,
                _analytics,
                new System.Net.Http.HttpClient(_httpClientHandler),
                "USD",
                donationPaymentProvider);

            var firstLaunchDetector = new NewUserChecker(_applicationSettings.RegistryPath);
            var watermarkFactory = new DefaultWatermarkFactory();
            // Disabled when either free toggle is on, the same test as IsExperimentsDisabled;
            // otherwise enabled with the default watermark factory and both license managers.
            var watermarkService =
                Configuration.IsEnabled<FreeFvdConfigToggle>()
                || Configuration.IsEnabled<FreeFvdForWebDownloaderConfigToggle>()
                    ? WatermarkService.Disabled
                    : WatermarkService.Enabled
                                      .WithWatermarkFactory(watermarkFactory)
                                      .WithLicenseManager(premiumPackLicenseManager)
                                      .WithLicenseManager(superSalePackLicenseManager)
                                      .Please();

            // In normal mode this runs on the UI thread and blocks until done, so MainViewModel is
            // set before the steps after it use it.
            RunInUiThreadSync(() =>
            {
                // MainModel receives the four selling wizard factories and the already-have-key
                // factory.
                MainModel = new MainModel(_analytics, _options, _premiumPackSellingWizardFactory, _removeBrandingPackSellingWizardFactory, 
                    _premiumConversionPackSellingWizardFactory, _premiumPackThroughKingLevelSellingWizardFactory, _alreadyHaveKeyWizardFactory);
                MainViewModel = new MainViewModel(
                    MainModel,
                    navigator,
                    _removeBrandingAnalyticsCollector,
                    _usageStatisticsSitesSender,
                    _analytics,
                    _collectorUseStat,
                    _googleAnalyticsPremiumPackCollector,
                    _googleAnalyticsSpeedOptionsCollector,
                    brandingFeature,
                    popOnExitInFvdFeature,
                    premiumConvertionFeature,
                    donationPayment,
                    userSettings,
                    _options,
                    downloadManager,
                    _superSalePack,
                    premiumPackLicenseManager,
                    superSalePackLicenseManager,
                    Options.Instance,
                    _fvdSuperSalePackSalesStateMachine,
                    removeBrandingEmergenceDeterminator,
                    new UrlOpener(),
                    firstLaunchDetector,
                    WebPaymentAnalyticsSender.Value,
                    _environmentProvider,
                    new UpdateWindowRoutine(_view, _applicationSettings),
                    watermarkService,
                    _applicationSettings,
                    _premiumPackSellingWizardFactory,
                    _removeBrandingPackSellingWizardFactory,
                    videoDurationConstraint);

                if (_launchType == LaunchType.Normal)
                {
                    // Size is set before position: SetViewPositionAndState falls back to the
                    // window's current size, which SetViewSize has just set.
                    _view.DataContext = MainViewModel;
                    SetViewSize(_view);
                    SetViewPositionAndState(_view);

                    // The splash screen is released only once the window has rendered its content,
                    // so it stays up until then.
                    _view.ContentRendered += (s, e) => { SplashScreenFinalyzer.ForFvd.ReleaseSplashScreenSemaphore(); };
                    _view?.Show();
                    // Clipboard monitoring starts only after the window is shown.
                    MainViewModel.InitClipboardMonitor();
                }
            });

            // The parser's hooks are static; those assigned with = replace any earlier handler,
            // those added with += stack with existing ones.
            HtmlParserHelper.OnYoutubeParsingSucceeded = () => { _analytics.HandleEvent(new YoutubeParsingSucceedEvent()); };

            HtmlParserHelper.OnYoutubeFailed = (errorUrl, errorMessage) =>
                _analytics.HandleEvent(new Analytics.Events.FVC.YoutubeParsingFailedEvent(errorUrl, errorMessage));

            // Read after the split tests were initialized; the parser events below report this
            // group.
            var experimentGroup = SplitTests.GetSplitTestGroupFor<YouTubeParsingLibraryUsageSplitTest>();
            HtmlParserHelper.OnYoutubeParserFailOccured += parserName =>
                _analytics.HandleEvent(new ParserFailEvent(experimentGroup, parserName));

            HtmlParserHelper.OnYoutubeSingleVideoParseFailed += () =>
                _analytics.HandleEvent(new ParsingFailedEvent(experimentGroup));

            // Reports external parser errors to the SharpRaven client, tagged with the parsing
            // experiment group for this one event.
            HtmlParserHelper.ExternalYouTubeParserErrorOccured += (url, ex) =>
            {
                // Any failure while reporting is swallowed, so it never reaches the parser that
                // raised the event.
                try
                {
                    // The tag is added only when absent, since Add on an existing key would throw.
                    if (_ravenClient != null && !_ravenClient.Tags.ContainsKey($"YouTubeParsingLibraryUsage"))
                    {
                        _ravenClient.Tags.Add($"YouTubeParsingLibraryUsage", $"{experimentGroup.GroupName}");
                    }

                    var sentryEvent = new SentryEvent(ex);
                    // The failing URL is placed in front of the exception's message.
                    sentryEvent.Message = $"Url: {url}\r\n{sentryEvent.Message}";

                    _ravenClient?.Capture(sentryEvent);
                    // The tag is removed after capture, so later unrelated reports don't carry it.
                    _ravenClient?.Tags.Remove($"YouTubeParsingLibraryUsage");
                }
                catch
                {
                    // ignored
                }
            };

            HtmlParserHelper.OnYoutubeSingleVideoParseSucceeded += () =>
                _analytics.HandleEvent(new ParsingSucceededEvent(experimentGroup));

            HtmlParserHelper.OnYoutubeIssueOccured = issue =>
                _analytics.HandleEvent(new YoutubeParsingIssueEvent(issue));

            HtmlParserHelper.OnYoutubeParseStarted += parserTypeName => _analytics.HandleEvent(
                new ParsingStartedEvent(experimentGroup, parserTypeName));

            // The statistics service is activated only on the first run.
            if (_applicationSettings.IsFirstRun)
            {
                StatisticLog.ActivateStatisticsService();
                Logger.Info("Statistics service activated");
            }

            if (_launchType == LaunchType.Normal)
            {
                RunInUiThreadSync(() =>
                {
                    // Registers the view model with its window on the UI thread; skipped in
                    // integration mode, where there is no window.
                    Common.Tools.ViewRegistry.Instance.Register(MainViewModel, _view);
                });
            }

            // Restores saved download tasks only after the view model and, in normal mode, the
            // window exist.
            MainViewModel.LoadPersistentTasks();

            // The browser plug-in's addresses come through UrlSender until the program closes.
            _serviceHost = UrlSender.Host();
            // The static CloseHostConnection is registered for ApplicationClosing so the host is
            // closed on exit.
            Mediator<ViewModelMessage>.Instance.Register(CloseHostConnection, ViewModelMessage.ApplicationClosing);

            // A mutex that already exists is only logged; startup goes on either way. The mutex is
            // kept for the program's life and owned by the UI thread, which outlives this one.
            var createdNew = false;
            RunInUiThreadSync(() => _workingMutex = new Mutex(true, @"Global\DownloaderWorkingMutex", out createdNew));
            // createdNew is set inside the lambda; RunInUiThreadSync waits for it, so its value is
            // final here.
            if (!createdNew)
            {
                Logger.Warn("Couldn't create mutex.");
            }

            // Last step, so the experiment groups it reports include every split test initialized
            // earlier.
            SendStartupAnalytics();
        }

        /// <summary>
        /// Builds the selling wizard factories from shared parts: one executor, one payment sender,
        /// one currency provider, one offers factory, one key activation sender, and one PayPal and
        /// one FastSpring payment system. The fields set here are read by Compose when it builds
        /// MainModel.
        /// </summary>
        private void InitializeSellingWizardFactory(
            INavigator navigator,
            IAutonomousRemoteSettings autonomousRemoteSettings,
            IAutonomousRemoteSettings countryRemoteSettings,
            IPackRegistry packRegistry,
            ILicenseChecker premiumPackLicenseChecker,
            IBusinessFeature giraffeForPremiumPackDisplayCondition,
            IGift unlimitedDownloadsGift,
            ILicenseManager premiumPackLicenseManager,
            ILicenseManager superSalePackLicenseManager,
            ILicenceStatusChecker licenceStatusChecker,
            ILicenseChecker superSalePackLicenseChecker,
            ILicenseKeySetter superSalePackLicenseKeySetter, string cultureName)
        {
            // Async in normal mode and sync in integration mode; every wizard factory and payment
            // system below shares it.
            var executor = GetExecutor();
            // In Compose's order this is the first read of the lazy sender, so it is created here
            // with the payment parameters builder assigned earlier.
            var sender = WebPaymentAnalyticsSender.Value;

            // Currency is chosen from the country read at startup.
            var currencyProvider = new OfferCurrencyProvider(_geoIpCountry);

            var fvdOffersFactory = new FvdPackOffersFactory(currencyProvider);

            var keyActivationStatisticSender = new KeyActivationStatisticsSender(
                _environmentProvider,
                _applicationSettings.CurrentApplicationShortName.ToLower(),
                _httpClientHandler);

            ILinkGenerator paypalLinkGenerator = CreatePaypalLinkGenerator();
            var payPalSystem = new PayPalSystem(executor, _urlOpener, paypalLinkGenerator, sender);

            ILinkGenerator fastSpringLinkGenerator = CreateFastSpringLinkGenerator();
            var fastSpringSystem = new FastSpringSystem(executor, _urlOpener, fastSpringLinkGenerator, sender);

            // Takes the premium pack's entries from the remote price and country settings, plus
            // the given numbers; one instance serves as both of the last two wizard factory
            // arguments.
            var fvdPackSubscriptionPricesProvider = new FvdSubscriptionPricesProvider(
                new LegacyPriceExtractor(
                    autonomousRemoteSettings.Settings,
                    countryRemoteSettings.Settings,
                    Packs.Premium.ToString()),
                4.95M,
                19.95M,
                39.95M,
                19.95M,
                50);

            // The pack registered in Compose; every wizard factory here sells this same instance.
            var premiumPack = packRegistry.GetPack<PremiumPack>();
            var keyValidationTextProvider = new KeyValidationTextProvider(DorteTra.TbThanks);
            var packInstalledTextProvider = new PremiumPackInstalledTextProvider();
            var premiumPackFormsTextProvider = new PremiumPackFormsTextProvider();
            var packFeaturesTextProvider = new PremiumPackFeaturesTextProvider();

            // CreateNotifyDialogShower is called again for each wizard factory, while the text
            // providers built above are shared.
            _premiumPackSellingWizardFactory = new PremiumPackSellingWizardFactory(
                premiumPack,
                navigator,
                currencyProvider,
                keyValidationTextProvider,
                premiumPackLicenseChecker,
                _notifyDialogShowerFactory.CreateNotifyDialogShower(packInstalledTextProvider),
                executor,
                keyActivationStatisticSender,
                payPalSystem,
                fastSpringSystem,
                premiumPackFormsTextProvider,
                packFeaturesTextProvider,
                _reactivateKeyService,
                giraffeForPremiumPackDisplayCondition,
                unlimitedDownloadsGift,
                _analytics,
                _paymentParametersBuilder,
                fvdOffersFactory,
                fvdPackSubscriptionPricesProvider,
                fvdPackSubscriptionPricesProvider);

            var removeBrandingPackFormsTextProvider = new FvdRemoveBrandingPackFormsTextProvider();

            // Differs from the premium factory in its class and its remove-branding form texts;
            // all other arguments match.
            _removeBrandingPackSellingWizardFactory = new FvdRemoveBrandingPackSellingWizardFactory(
                premiumPack,
                navigator,
                currencyProvider,
                keyValidationTextProvider,
                premiumPackLicenseChecker,
                _notifyDialogShowerFactory.CreateNotifyDialogShower(packInstalledTextProvider),
                executor,
                keyActivationStatisticSender,
                payPalSystem,
                fastSpringSystem,
                removeBrandingPackFormsTextProvider,
                packFeaturesTextProvider,
                _reactivateKeyService,
                giraffeForPremiumPackDisplayCondition,
                unlimitedDownloadsGift,
                _analytics,
                _paymentParametersBuilder,
                fvdOffersFactory,
                fvdPackSubscriptionPricesProvider,
                fvdPackSubscriptionPricesProvider);

            // The premium pack sold from a premium conversion format, under its own form texts.
            _premiumConversionPackSellingWizardFactory = new PremiumPackSellingWizardFactory(premiumPack, navigator, currencyProvider,
                keyValidationTextProvider, premiumPackLicenseChecker, _notifyDialogShowerFactory.CreateNotifyDialogShower(packInstalledTextProvider),
                executor, keyActivationStatisticSender, payPalSystem, fastSpringSystem, new PremiumConversionPackFormsTextProvider(),
                packFeaturesTextProvider, _reactivateKeyService, giraffeForPremiumPackDisplayCondition, unlimitedDownloadsGift, _analytics,
                _paymentParametersBuilder, fvdOffersFactory, fvdPackSubscriptionPricesProvider, fvdPackSubscriptionPricesProvider);

            #region KingLevel

            // Exit offer prices for the king-level route.
            var fvdExitOfferPriceProvider = new ExitOfferPriceProvider();

            // Sells the premium pack as Products.Unlimited through the exit offer flow, with
            // events from an exit offer events factory for the given app value.
            _premiumPackThroughKingLevelSellingWizardFactory = new FvdPackThroughExitOfferSellingWizardFactory(
                premiumPack,
                Products.Unlimited,
                _analytics,
                navigator,
                fvdExitOfferPriceProvider,
                currencyProvider,
                keyValidationTextProvider,
                premiumPackLicenseChecker,
                _notifyDialogShowerFactory.CreateNotifyDialogShower(packInstalledTextProvider),
                executor,
                keyActivationStatisticSender,
                payPalSystem,
                fastSpringSystem,
                _reactivateKeyService,
                new ExitOfferEventsFactory(Analytics.Events.KingLevel.App.Facebook));
            #endregion // KingLevel

            // Uses _licenseKeySetter, so Compose must have set it before calling this method.
            _alreadyHaveKeyWizardFactory = CreateAlreadyHaveKeyWizardFactory(
                                            navigator,
                                            premiumPackLicenseManager,
                                            superSalePackLicenseManager,
                                            licenceStatusChecker,
                                            keyActivationStatisticSender);

            // Takes a new HttpClient on the shared handler.
            _superSalePackFactory = CreateSuperSalePackFactory(
                                            autonomousRemoteSettings,
                                            countryRemoteSettings,
                                            superSalePackLicenseChecker,
                                            superSalePackLicenseKeySetter,
                                            keyActivationStatisticSender,
                                            cultureName,
                                            new System.Net.Http.HttpClient(_httpClientHandler));
        }

        /// <summary>
        /// True when either free toggle is on; then no split tests start and no session event with
        /// experiment groups is sent.
        /// </summary>
        private bool IsExperimentsDisabled => Configuration.IsEnabled<FreeFvdConfigToggle>()
                                              || Configuration.IsEnabled<FreeFvdForWebDownloaderConfigToggle>();

        public IMainModel MainModel { get; private set; }
        public MainViewModel MainViewModel { get; private set; }

        /// <summary>
        /// Sends the launch events, then, unless experiments are disabled, a session start event
        /// with each initialized split test's current group.
        /// </summary>
        private void SendStartupAnalytics()
        {
            Logger.Info("Send startup analytics started.");
            _analytics.HandleEvent(new ApplicationOpenedEvent(_applicationSettings.Version));
            _analytics.HandleEvent(new FvdApplicationLaunchEvent(_applicationSettings.CurrentApplicationShortName, _applicationSettings.Version));

            if (Configuration.IsEnabled<FreeFvdForWebDownloaderConfigToggle>())
            {
                _analytics.HandleEvent(new FreeFvdForWebDownloaderApplicationLaunchEvent());
            }

            if (!IsExperimentsDisabled)
            {
                // Keyed by test identifier; ToDictionary throws if two tests share one. With no
                // tests initialized, the dictionary is empty.
                var addedExperimentGroups = _addedSplitTests.ToDictionary(
                    splitTest => splitTest.Identifier,
                    splitTest => splitTest.CurrentGroup.GroupName);
                _analytics.HandleEvent(new FvdStartSessionEvent(addedExperimentGroups));
            }
        }

        /// <summary>
        /// Sets up the remote split testing service and publishes it through SplitTests for the
        /// rest of the program.
        /// </summary>
        private void InitializeSplitTests(IRegedit experimentsRegedit)
        {
            if (IsExperimentsDisabled)
                return;

            // The production environment uses the production address; any other environment uses
            // the staging one.
            var url = _environmentProvider.GetEnvironment() == ApplicationEnvironment.Production
                ? new Uri("https://experiments.vendor.example/api/v1/fvd")
                : new Uri("http://staging-experiments.vendor.example/api/v1/fvd");

            var experimentsProvider = new RemoteExperimentsProvider<ExperimentDistributionData>(url,
                                                                                new System.Net.Http.HttpClient(_httpClientHandler), _analytics);
            // Chosen groups are kept in the registry storage under the experiments key; new ones
            // are picked with the ordinary random source.
            var splitTestingService = new SplitTestingService(
                new RegistryBasedVariantStorage(experimentsRegedit),
                experimentsProvider,
                new Toggling.Experiments.OrdinaryRandom());

            // Each initialized test is recorded for startup analytics and its group is appended to
            // the payment parameters.
            splitTestingService.SplitTestInitialized += splitTest =>
            {
                _addedSplitTests.Add(splitTest);
                _paymentParametersBuilder.AppendExperimentInfo(
                    new PaymentExperimentInfo(splitTest.PaymentParametersIdentifier,
                        splitTest.CurrentGroup.GroupName));
            };

            // Sent when a test rolls for the first time; the two tests added below also send their
            // own first-open or first-start event.
            splitTestingService.SplitTestRolledFirstTime += splitTest =>
            {
                _analytics.HandleEvent(new RollExperimentEvent(splitTest.Identifier, splitTest.CurrentGroup.GroupName));

                switch (splitTest)
                {
                    case AdvancedCrossSaleSplitTest _:
                        _analytics.HandleEvent(new FvdFirstOpenEvent(splitTest.CurrentGroup));
                        break;
                    case YouTubeParsingLibraryUsageSplitTest _:
                        _analytics.HandleEvent(new FvdFirstStartEvent(splitTest.CurrentGroup));
                        break;
                }
            };

            // A finished test reports its identifier and current group as a forced experiment
            // event.
            splitTestingService.SplitTestFinished += splitTest =>
            {
                _analytics.HandleEvent(new ForcedExperimentEvent(splitTest.Identifier, splitTest.CurrentGroup.GroupName));
            };

            // The handlers above are attached before Initialize, so events it raises reach them.
            splitTestingService.AddSplitTest<AdvancedCrossSaleSplitTest>();
            splitTestingService.AddSplitTest<YouTubeParsingLibraryUsageSplitTest>();

            splitTestingService.Initialize();

            // Published only after Initialize, so SplitTests lookups see initialized groups.
            SplitTests.InitWith(splitTestingService);
        }

        /// <summary>
        /// Picked from the launch type, in step with ExecuteInSuitableThread.
        /// </summary>
        private IExecutor GetExecutor()
        {
            return _launchType == LaunchType.Normal
                ? (IExecutor) new AsyncExecutor()
                : new SyncExecutor();
        }

        /// <summary>
        /// Uses the stored country, so _geoIpCountry must be set before this runs.
        /// </summary>
        private ILinkGenerator CreateFastSpringLinkGenerator()
        {
            return new FvdFastSpringContextualCommerceLinkGenerator(
                _geoIpCountry,
                WebPaymentAnalyticsSender.Value,
                _environmentProvider);
        }

        /// <summary>
        /// A new HttpClient on the shared handler; the culture is the settings string.
        /// </summary>
        private ILinkGenerator CreatePaypalLinkGenerator()
        {
            return new PayPalLinkGenerator(
                _environmentProvider,
                _analytics,
                new System.Net.Http.HttpClient(_httpClientHandler),
                _applicationSettings.Culture);
        }

        /// <summary>
        /// Builds the factory for entering an existing key. Its validator accepts both pack formats
        /// and pairs each with its pack's display name; the checker uses the shared status checker
        /// with a new local ban checker and invalid condition.
        /// </summary>
        private IAlreadyHaveKeyWizardFactory CreateAlreadyHaveKeyWizardFactory(INavigator navigator,
            ILicenseManager premiumPackLicenseManager,
            ILicenseManager superSalePackLicenseManager,
            ILicenceStatusChecker licenceStatusChecker,
            IKeyActivationStatisticsSender keyActivationStatisticsSender)
        {
            var applicationShortNameProvider = new FvdApplicationShortNameProvider();

            var alreadyHaveKeyTextProvidersFactory = new AlreadyHaveKeyTextProvidersFactory();

            var keyValidator = ValidatorsFactory.CreateCompositeValidator(
                new Dictionary<IValidator, string>
                {
                    {ValidatorsFactory.CreatePremiumPackKeyValidator(), Packs.Premium.GetDisplayName()},
                    {ValidatorsFactory.CreateSuperSalePackKeyValidator(), Packs.SuperSale.GetDisplayName()}
                });

            // Built from both license managers.
            var activatedKeysProvider = new ActivatedKeysProvider(premiumPackLicenseManager, superSalePackLicenseManager);

            var localBanKeyChecker = new LocalBanKeyChecker(new FvdBuiltInBannedKeyStorage());

            var licenseChecker = new LicenseChecker(keyValidator, 
                licenceStatusChecker, 
                localBanKeyChecker,
                "FVD",
                new LicenseInvalidConditionManyPc());

            var lastKeyActivationInfoSetter = new LastKeyActivationInfoSetter(_regeditCurrentUser);

            var alreadyHaveKeyWizardFactory = new AlreadyHaveKeyWizardFactory(
                navigator,
                _analytics,
                _reactivateKeyService,
                keyActivationStatisticsSender,
                licenseChecker,
                _licenseKeySetter,
                activatedKeysProvider,
                keyValidator,
                applicationShortNameProvider,
                alreadyHaveKeyTextProvidersFactory,
                _notifyDialogShowerFactory,
                lastKeyActivationInfoSetter);
            return alreadyHaveKeyWizardFactory;
        }

        /// <summary>
        /// Builds one FvdSuperSalePack and returns a factory that hands out that same instance on
        /// every call.
        /// </summary>
        private IPackFactory CreateSuperSalePackFactory(IAutonomousRemoteSettings packPricesRemoteSettings,
            IAutonomousRemoteSettings countryRemoteSettings,
            ILicenseChecker superSalePackLicenseChecker,
            ILicenseKeySetter licenseKeySetter,
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            string cultureName, System.Net.Http.HttpClient httpClient)
        {
            // In integration mode the presenter gets a factory that returns null, so no popup
            // window is created.
            var presenter = new SuperSaleSuccessActivationPopUpPresenter(_launchType == LaunchType.Normal
                ? new Func<SuperSaleSuccessActivationPopUpView>(() => new SuperSaleSuccessActivationPopUpView())
                : () => null);

            // Super sale prices come from the super sale entries of the same remote price and
            // country settings.
            var superSalePriceProvider = new SingleDiscountPriceProvider(
                new LegacyPriceExtractor(
                    packPricesRemoteSettings.Settings,
                    countryRemoteSettings.Settings,
                    Packs.SuperSale.ToString()));

            // The discounted price is read at build time and passed as a value to both payment
            // objects.
            var paymentFactory = new SuperSalePaymentFactory(
                new PaymentFactory(
                    "dortetrasupersale",
                    "dortetrasupersale",
                    superSalePriceProvider.GetPriceWithDiscount(),
                    _applicationSettings.UserID.ToString(),
                    WebPaymentAnalyticsSender.Value,
                    _environmentProvider,
                    _analytics,
                    httpClient,
                    cultureName
                ),
                WebPaymentAnalyticsSender.Value,
                superSalePriceProvider.GetPriceWithDiscount(),
                new DirectContextualCommerceUriProvider(_environmentProvider),
                _geoIpCountry);

            // The payment checker needs the installation date and version read in Compose.
            var paymentChecker = new PaymentCheckerFactory(
                superSalePackLicenseChecker,
                "supersalepack",
                _environmentProvider,
                _installationDate,
                _version,
                _applicationSettings.CurrentApplicationShortName);

            var superSalePack = new FvdSuperSalePack(
                paymentFactory,
                paymentChecker,
                licenseKeySetter,
                _culture,
                presenter,
                _fvdSuperSalePackSalesStateMachine,
                superSalePriceProvider,
                keyActivationStatisticsSender,
                _options);

            // The closure returns the same pack object every time a pack is created.
            return new PackFactory(() => superSalePack);
        }

        /// <summary>
        /// Maps each view model type to the window or popup the navigator opens for it; the gift
        /// view model is the only popup mapping.
        /// </summary>
        private INavigator CreateNavigator()
        {
            // Mapping
            var mapping = new NavigatorMapping();
            mapping.MapWindow(typeof(IAlreadyHaveKeyViewModel), typeof(global::Monetization.Views.AlreadyHaveKeyView));
            mapping.MapWindow(typeof(IExitOfferStateViewModel), typeof(global::Monetization.Views.InstallKingLevelMainView));
            mapping.MapWindow(typeof(IPackStateViewModel), typeof(Views.Packs.Install.InstallPackMainView));
            mapping.MapWindow(typeof(VideoDurationConstraintPopupViewModel), typeof(global::Monetization.Views.VideoDurationConstraintPopupView));
            mapping.MapWindow(typeof(IPaidFunctionalityAttentionPopupViewModel), typeof(global::Monetization.Views.RemoveBrandingAttentionPopup));
            mapping.MapPopup(typeof(IGiftViewModel), typeof(UnlimitedDownloadsGiftPopupView));

            return _navigatorFactory.GetNavigator(mapping);
        }

        /// <summary>
        /// Creates the shared static state machine and forwards four of its sales events to a super
        /// sale analytics sender; the two click events report their payment choice as "paypal" or
        /// "card".
        /// </summary>
        private void CreateSuperSalePackStateMachine()
        {
            _fvdSuperSalePackSalesStateMachine = new FvdSuperSalePackStateMachine();
            var superSaleAnalyticsSender = new SuperSalePackAnalyticsSender(SalesPipelineCollectors.GetForPremiumPackSalesPipeline(_applicationSettings));
            _fvdSuperSalePackSalesStateMachine.SuperSaleBannerOnMainWindowShown +=
                (sender, args) => superSaleAnalyticsSender.SendBannerOnMainWindowShown();

            _fvdSuperSalePackSalesStateMachine.PurchaseFormShownOnMainPageBanner +=
                (sender, args) => superSaleAnalyticsSender.SendShowPurchaseForm();

            _fvdSuperSalePackSalesStateMachine.PayPalClickedOnSuperSaleWindow +=
                (sender, args) => superSaleAnalyticsSender.SendPurchaseChoise("paypal");

            _fvdSuperSalePackSalesStateMachine.CardClickedOnSuperSaleWindow +=
                (sender, args) => superSaleAnalyticsSender.SendPurchaseChoise("card");
        }

        #region StatisticsSenders
        /// <summary>
        /// Creates the collectors passed to the main view model. Each of the two asynchronous
        /// analytics collectors gets a fresh random client ID per launch and a callback reading
        /// IsStatisticsInstalled; the premium pack collector is shared by the premium and speed
        /// option categories.
        /// </summary>
        private void InitializeStatisticCollectors()
        {
            _usageStatisticsSitesSender = new UsageStatisticsSitesSender(SalesPipelineCollectors.GetForPremiumPackSalesPipeline(_applicationSettings));
            #region GAnalytics for FVD use stat
            var asyncGAnalyticsCollectorUseStat = GAnalyticsAsyncCollector.Create(
                "UA-00000000-2",
                Guid.NewGuid().ToString(),
                () => _applicationSettings.IsStatisticsInstalled);

            _collectorUseStat = new GAnalyticsCategorizedCollector(asyncGAnalyticsCollectorUseStat, "FVD use stat");
            #endregion

            #region GAnalytics for Premium Pack
            var asyncGAnalyticsCollectorPremiumPack = GAnalyticsAsyncCollector.Create(
                "UA-00000000-1",
                Guid.NewGuid().ToString(),
                () => _applicationSettings.IsStatisticsInstalled);

            _googleAnalyticsPremiumPackCollector =
                new GAnalyticsCategorizedCollector(asyncGAnalyticsCollectorPremiumPack, "Premium Pack");

            _googleAnalyticsSpeedOptionsCollector =
                new GAnalyticsCategorizedCollector(asyncGAnalyticsCollectorPremiumPack, "Speed Option Premium Pack");
            #endregion

            _removeBrandingAnalyticsCollector = SalesPipelineCollectors.GetForRemoveBrandingSalesPipelineGAnalyticsCollector(_options, _applicationSettings);
        }
        #endregion

        /// <summary>
        /// An invalid or null culture name falls back to the invariant culture, since both
        /// resulting exceptions derive from ArgumentException.
        /// </summary>
        private void SetCulture()
        {
            try
            {
                _culture = new CultureInfo(_applicationSettings.Culture);
            }
            catch (ArgumentException)
            {
                _culture = CultureInfo.InvariantCulture;
            }

            // Thread cultures change only in normal mode: the UI thread's UI culture and both
            // cultures of the current thread. In integration mode only _culture is set.
            if (_launchType != LaunchType.Normal) return;
            Application.Current.Dispatcher.Thread.CurrentUICulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _culture;
            Thread.CurrentThread.CurrentCulture = _culture;
        }

        /// <summary>
        /// NaN fails both comparisons and is rejected. Example: 0 or -5 gives false, 1024 gives
        /// true.
        /// </summary>
        private static bool ValidDimension(double value)
        {
            return value > 0 && value < int.MaxValue;
        }

        /// <summary>
        /// A stored width or height of exactly 0 falls back to the window's current size, which
        /// SetViewSize set; the validator can then adjust all four values in place before they are
        /// applied.
        /// </summary>
        private void SetViewPositionAndState(MainView view)
        {
            double left = _applicationSettings.MainViewPosition.X;
            double top = _applicationSettings.MainViewPosition.Y;
            double width = _applicationSettings.MainViewSize.Width == 0
                ? view.Width
                : _applicationSettings.MainViewSize.Width;
            double height = _applicationSettings.MainViewSize.Height == 0
                ? view.Height
                : _applicationSettings.MainViewSize.Height;

            WindowPlaceAndSizeValidator.ValidateStartPlaceAndSize(ref left, ref top, ref width, ref height);

            // Manual startup location, so the Left and Top values take effect.
            view.WindowStartupLocation = WindowStartupLocation.Manual;
            view.Left = left;
            view.Top = top;
            view.Width = width;
            view.Height = height;

            // Maximized is applied after the normal bounds are set, so those bounds are restored
            // when the window leaves the maximized state.
            if (_applicationSettings.IsMaximized)
            {
                view.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// Example: a stored width of 0 gives 895, while a stored height of 700 is kept.
        /// </summary>
        private void SetViewSize(MainView view)
        {
            view.Width = ValidDimension(_applicationSettings.MainViewSize.Width) ? _applicationSettings.MainViewSize.Width : _defaultSize.Width;
            view.Height = ValidDimension(_applicationSettings.MainViewSize.Height) ? _applicationSettings.MainViewSize.Height : _defaultSize.Height;
        }

        /// <summary>
        /// Closes only an opened host; a host never created or no longer open is left as it is.
        /// </summary>
        private static void CloseHostConnection(object obj)
        {
            if (_serviceHost?.State == CommunicationState.Opened)
            {
                _serviceHost.Close();
            }
        }

        /// <summary>
        /// Runs Compose synchronously on the caller's thread without any window, then returns this
        /// so the caller can read MainModel and MainViewModel.
        /// </summary>
        public VideoDownloaderApp LaunchIntegrationScenario()
        {
            _launchType = LaunchType.IntegrationScenario;
            Launch();

            return this;
        }

        /// <summary>
        /// Starts Compose on a background task and returns at once; startup failures are rethrown
        /// on the UI thread.
        /// </summary>
        public void LaunchNormal()
        {
            _launchType = LaunchType.Normal;
            Launch();
        }
    }

}
