/*
 * Shared setup for the engine tests. Each instance gets a local media server, a fresh temp folder,
 * analytics that post through a catching handler, and a DownloadManager made on UiThread and bound
 * to its dispatcher. Helpers build the program's view models on that thread, run code there
 * through OnUi, poll with WaitFor and make repeatable byte bodies. Dispose clears the queue, stops
 * the server and deletes the folder. The nested classes answer the program's service interfaces
 * with fixed values.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Analytics;
using Analytics.Google;
using Common;
using Common.Features;
using DownloaderCommon;
using FmHtmlParser;
using FMDownloaderSDK;
using Monetization.Wizards.Downloader;
using FmUpdater;
using RalsaBex.Models;
using Stubs.UpdateServer;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Services;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Features;
using VideoDownloader.Monetization.Packs;
using VideoDownloader.Services;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;
using VideoDownloader.ViewModels;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// The download engine as the program joins it: pages and media are served from 127.0.0.1,
    /// and the queue runs its changes on a dispatcher thread of its own, as on the UI thread.
    /// </summary>
    public abstract class EngineTests : IDisposable
    {
        /// <summary>
        /// Business feature whose applicability is fixed at construction and is off by default.
        /// </summary>
        protected class Feature : IBusinessFeature
        {
            private readonly bool _applicable;
            public Feature(bool applicable = false) { _applicable = applicable; }
            public bool IsApplicable() => _applicable;
        }

        /// <summary>
        /// Folder service with a fixed free-space figure and temp-disk answer; CheckPath accepts
        /// any path, and the creation time is always now.
        /// </summary>
        protected class Disk : IFolderInfoService
        {
            private readonly double _freeBytes;
            private readonly bool _holdsTemp;
            public Disk(double freeBytes, bool holdsTemp = true) { _freeBytes = freeBytes; _holdsTemp = holdsTemp; }
            public double AvailableFreeSpace(string path) => _freeBytes;
            public bool TempFolderIsOnSameSystemDisk(string path) => _holdsTemp;
            public void CheckPath(string path) { }
            public DateTime GetCreationTime(string path) => DateTime.Now;
        }

        /// <summary>
        /// Licence manager with no key that never reports a valid licence.
        /// </summary>
        protected class Licence : Common.Tools.License.ILicenseManager
        {
            public string Key => null;
            public void UpdateLicense() { }
            public bool EnsureLicenseIsValid() => false;
        }

        /// <summary>
        /// Update window routine that never shows and reports no button click.
        /// </summary>
        protected class NoUpdate : VideoDownloader.Services.UpdateWindow.IUpdateWindowRoutine
        {
            public bool IsUpdateButtonClicked => false;
            public void ShowIfNeededAsync() { }
        }

        protected readonly MediaServer _server = new MediaServer();
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder under the temp
        /// path.
        /// </summary>
        protected readonly string _folder = Path.Combine(Path.GetTempPath(), "vd-tests-" + Guid.NewGuid().ToString("N"));
        protected readonly IUserSettings _settings = UserSettings.Instance;
        protected readonly Options _options = new Options();
        protected readonly ApplicationSettings _applicationSettings = new ApplicationSettings(ApplicationSettings.ApplicationType.Release);
        protected readonly CatchingHandler _analyticsHandler = new CatchingHandler();
        protected readonly IAnalytics _analytics;
        protected readonly DownloadManager _manager;
        protected readonly UpdateServerStandIn _updateServer = new UpdateServerStandIn();

        protected EngineTests()
        {
            // Keeps the runtime from running the finalizer of _options.
            GC.SuppressFinalize(_options);
            // Points localizable enum descriptions at DorteTra's resources, so the error texts the
            // tests compare can resolve.
            LocalizableDescriptionAttribute.ResourceManager = DorteTra.ResourceManager;
            Directory.CreateDirectory(_folder);
            // Analytics is not opted out and has one sender posting through _analyticsHandler, so
            // tests can wait for specific hits in its Forms.
            _analytics = new global::Analytics.Analytics(false, new IAnalyticsSender[] { new FvdGoogleAnalyticsSender(new HttpClient(_analyticsHandler), "client-1") });
            // Made on the UI thread with both limits at 0; each test sets the limits it needs.
            _manager = OnUi(() => new DownloadManager(_settings, _options) { MaxDownloads = 0, MaxSpeed = 0 });
            // The manager then runs its changes on this dispatcher, which is why the tests touch
            // it only through OnUi.
            _manager.InitializeDispatcher(UiThread.Dispatcher);
            // The main view model starts the update page's check.
            AppUpdater.HttpClient = new HttpClient(_updateServer);
        }

        public void Dispose()
        {
            // Clearing goes through the UI thread like every other manager change, and runs before
            // the folder holding the outputs is deleted.
            OnUi(() => _manager.RemoveAll());
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Runs the delegate through UiThread and hands back its result.
        /// </summary>
        protected static T OnUi<T>(Func<T> action) => UiThread.Run(action);

        protected static void OnUi(Action action) => UiThread.Run(action);

        /// <summary>
        /// Polls the condition every 20 ms on the calling thread and fails the test with "timed
        /// out" once 30 seconds pass.
        /// </summary>
        protected static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The size seeds the generator, so equal sizes give equal bytes and reruns are repeatable:
        /// Bytes(1024) returns the same contents every call.
        /// </summary>
        protected static byte[] Bytes(int count)
        {
            var bytes = new byte[count];
            new Random(count).NextBytes(bytes);
            return bytes;
        }

        /// <summary>
        /// The main view model as Compose makes it, on the UI thread, with the offers given (none by default).
        /// </summary>
        protected MainViewModel Main(DownloadManager manager, IBusinessFeature popOnExitFeature = null, VideoDownloader.Models.IMainModel mainModel = null,
            Common.Services.INavigator navigator = null, IBusinessFeature brandingFeature = null, IPremiumPackSellingWizardFactory removeBrandingWizards = null,
            Common.Models.Packs.IPack superSalePack = null, IFvdSuperSalePackStateMachine superSaleMachine = null)
        {
            // Branding falls back to a non-applicable feature and premium conversion is never
            // applicable. The watermark service is enabled and paired with a licence manager that
            // is never valid.
            var branding = brandingFeature ?? new Feature();
            var premiumConversion = new Feature();
            var licence = new Licence();
            var watermark = WatermarkService.Enabled.WithWatermarkFactory(new DefaultWatermarkFactory()).WithLicenseManager(licence).Please();
            // Arguments the tests do not exercise are null. The remove-branding determinator
            // shares the branding and premium-conversion features with the view model.
            return OnUi(() => new MainViewModel(mainModel, navigator, null, null, _analytics, null, null, null, branding, popOnExitFeature ?? new Feature(),
                premiumConversion, null, _settings, _options, manager, superSalePack, licence, licence, _options, superSaleMachine,
                new RemoveBrandingEmergenceDeterminator(_settings, premiumConversion, branding), null, new NewUserChecker(_applicationSettings.RegistryPath),
                null, null, new NoUpdate(), watermark, _applicationSettings, null, removeBrandingWizards, DurationConstraint()));
        }

        /// <summary>
        /// The row of an address, made on the UI thread as the main view model makes it.
        /// </summary>
        protected ParsingViewModel Parsing(string url, VideoDownloader.Models.IMainModel mainModel = null, IBusinessFeature premiumConversionFeature = null)
        {
            // One non-applicable feature serves as both feature arguments unless a
            // premium-conversion feature is given.
            var feature = new Feature();
            return OnUi(() => new ParsingViewModel(url, _manager, mainModel, _settings, _options, feature, premiumConversionFeature ?? feature, null, DurationConstraint(), null, null,
                WatermarkService.Disabled, _applicationSettings, _analytics));
        }

        /// <summary>
        /// The video-duration constraint as Compose makes it, the one-click mode off.
        /// </summary>
        protected VideoDownloader.Monetization.IVideoDurationConstraint DurationConstraint()
        {
            return new VideoDownloader.Monetization.VideoDurationConstraint(_options, new VideoDownloader.Models.UnlimitedDownloadsGift(_options), () => false);
        }

        /// <summary>
        /// The row of a served file, as a picker's result makes it.
        /// </summary>
        protected TaskViewModel Video(string name, byte[] body, TaskAction action = TaskAction.OnlyDownload, OutputType outputType = null,
            IBusinessFeature brandingFeature = null, WatermarkService watermarkService = null)
        {
            // With a null body nothing is served under the name, which gives a row whose download
            // fails.
            if (body != null) _server.Add(name, "application/octet-stream", body);
            // The quality points at the served file. The info's address adds .html and is not
            // served, and its duration is one second.
            var quality = new QualityInfo { m_url = _server.Url(name), m_qualityID = 1 };
            var info = new SingleVideoInfo { m_url = _server.Url(name + ".html"), m_title = name, m_duration = 1 };
            info.VideoLink.Add(quality);
            var link = new Link(quality, TimeSpan.FromSeconds(1));
            // The output type comes from the link unless one is given. The output path is the test
            // folder plus the name without its extension plus the type's extension, so tone.wav as
            // MP3 gives tone.mp3.
            var type = outputType ?? OutputType.FromLink(link);
            var result = new VideoSelectionResult(info, link, Path.Combine(_folder, Path.GetFileNameWithoutExtension(name) + type.GetFileExtension()),
                action, type, TimeSpan.FromSeconds(1), PersistentParameters.NotPersistent, false, false);
            // The row is only built here; callers add it to the manager themselves.
            return new TaskViewModel(null, result, new TaskInfo(result, false, false), brandingFeature ?? new Feature(), _settings, _manager, _options,
                watermarkService ?? WatermarkService.Disabled, _applicationSettings, _analytics);
        }
    }
}
