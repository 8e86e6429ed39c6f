/*
 * Assembles a VideoDownloaderApp through a fluent builder. Create stores the navigator factory,
 * and each With method records one dependency and returns the same builder for chaining. Please
 * then fills in defaults for the dependencies left unset and constructs the app. The With methods
 * may be called in any order and repeated, and the last value wins. Nothing is constructed until
 * Please runs.
 */
using System.Net.Http;
using Common;
using Common.Services;
using Common.Tools;
using Common.Tools.Web;
using Monetization.Services;
using Analytics;
using SharpRaven;

namespace VideoDownloader
{
    public class VideoDownloaderAppBuilder
    {
        private readonly INavigatorFactory _navigatorFactory;

        private ApplicationSettings _applicationSettings = null;
        private HttpClientHandler _httpClientHandler = null;
        private GeoIpDataGetter _geoIpDataGetter = null;
        private IRegedit _currentUserRegedit = null;
        private IUrlOpener _urlOpener = null;
        private INotifyDialogShowerFactory _notifyDialogShowerFactory = null;
        private IEnvironmentProvider _environmentProvider = null;
        private IAnalytics _analytics = null;
        private RavenClient _ravenClient = null;

        /// <summary>
        /// The constructor is private, so instances come only from Create. The navigator factory
        /// has no setter and no default.
        /// </summary>
        private VideoDownloaderAppBuilder(INavigatorFactory navigatorFactory)
        {
            _navigatorFactory = navigatorFactory;
        }

        public static VideoDownloaderAppBuilder Create(INavigatorFactory navigatorFactory)
        {
            return new VideoDownloaderAppBuilder(navigatorFactory);
        }

        /// <summary>
        /// Each With method overwrites its field. A null makes Please use its default, except for
        /// the environment provider, analytics and Raven client, which stay null.
        /// </summary>
        public VideoDownloaderAppBuilder WithApplicationSettings(ApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
            return this;
        }

        public VideoDownloaderAppBuilder WithHttpClientHandler(HttpClientHandler httpClientHandler)
        {
            _httpClientHandler = httpClientHandler;
            return this;
        }

        public VideoDownloaderAppBuilder WithGeoIpDataGetter(GeoIpDataGetter geoIpDataGetter)
        {
            _geoIpDataGetter = geoIpDataGetter;
            return this;
        }

        public VideoDownloaderAppBuilder WithCurrentUserRegedit(IRegedit regedit)
        {
            _currentUserRegedit = regedit;
            return this;
        }

        public VideoDownloaderAppBuilder WithUrlOpener(IUrlOpener urlOpener)
        {
            _urlOpener = urlOpener;
            return this;
        }

        public VideoDownloaderAppBuilder WithNotifyDialogShowerFactory(INotifyDialogShowerFactory notifyDialogShowerFactory)
        {
            _notifyDialogShowerFactory = notifyDialogShowerFactory;
            return this;
        }

        public VideoDownloaderAppBuilder WithEnvironmentProvider(IEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
            return this;
        }

        public VideoDownloaderAppBuilder WithAnalytics(IAnalytics analytics)
        {
            _analytics = analytics;
            return this;
        }

        public VideoDownloaderAppBuilder WithRavenClient(RavenClient ravenClient)
        {
            _ravenClient = ravenClient;
            return this;
        }

        /// <summary>
        /// Please only reads the fields, so it can be called repeatedly. Each call creates new
        /// default instances for the settings, registry wrapper, URL opener, HTTP handler and
        /// dialog factory.
        /// </summary>
        public VideoDownloaderApp Please()
        {
            // Release-type settings are used when none were supplied.
            ApplicationSettings app = _applicationSettings ?? new ApplicationSettings(ApplicationSettings.ApplicationType.Release);

            var geoIp = _geoIpDataGetter ?? GeoIpDataGetter.Instance;

            // The default is a wrapper over a fixed key in the current-user hive.
            var dataRegedit = _currentUserRegedit ?? new Regedit(Hive.CURRENT_USER, @"SOFTWARE\Dravoto\DorteTra");

            IEnvironmentProvider envProvider = _environmentProvider;
            IAnalytics analytics = _analytics;
            IUrlOpener urlOpener = _urlOpener ?? new UrlOpener();
            HttpClientHandler httpClientHandler = _httpClientHandler ?? new ProgramIdentificatorHandler();
            INotifyDialogShowerFactory notifyFactory = _notifyDialogShowerFactory ?? new NotifyDialogShowerFactory();

            // The arguments are positional, so their order must match the VideoDownloaderApp
            // constructor.
            return new VideoDownloaderApp(app, geoIp, dataRegedit, envProvider, analytics, urlOpener, httpClientHandler, notifyFactory, _navigatorFactory, _ravenClient);
        }
    }
}
