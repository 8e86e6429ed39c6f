/*
 * Covers the update page's check and its showing counters, plus the update window's weekly
 * schedule and its update command. The updater's and the content retriever's static HttpClients
 * point at an in-process update server. UpdatePageInMainWindowTests runs the same check through
 * the main view model, holding the HTTP request until the test listens for the page's visibility
 * notice.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.DravotoUpdateWindow;
using Common.Interfaces;
using Common.Models;
using Common.Services.ContentProcessing;
using FmUpdater;
using GAnalytics.GAnalytics;
using Microsoft.Win32;
using ProductUpdater.Services.NotificationDispatchers;
using RalsaBex.Models;
using Stubs.UpdateServer;
using VideoDownloader.ViewModels;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// The update page's check and the update window, against the update server's stand-in.
    /// </summary>
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// Names the registry key the update window's settings use under the current user. Dispose
        /// deletes that key.
        /// </summary>
        private const string Product = "UpdateTests";
        private readonly UpdateServerStandIn _server = new UpdateServerStandIn();
        private readonly ApplicationSettings _applicationSettings = new ApplicationSettings(ApplicationSettings.ApplicationType.Release);

        /// <summary>
        /// A settable clock, so the weekly showing can be tested by moving Now instead of waiting.
        /// </summary>
        private class Clock : ICurrentTimeProvider
        {
            public DateTime Now = new DateTime(2026, 12, 1);
            public DateTime GetCurrentDateTime() => Now;
        }

        /// <summary>
        /// Counts shutdown requests instead of ending the process.
        /// </summary>
        private class Ending : IApplicationShutdown
        {
            public int Calls;
            public void Shutdown() => Calls++;
        }

        public UpdateTests()
        {
            // These clients are static and shared by every test, which is one reason the tests run
            // one at a time.
            AppUpdater.HttpClient = new HttpClient(_server);
            RemoteContentRetriever.HttpClient = new HttpClient(_server);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Dravoto\" + Product, false);
        }

        /// <summary>
        /// Subscribes before starting, so a check that finishes quickly cannot be missed. It waits
        /// up to ten seconds, then reports whether the page wants to show.
        /// </summary>
        private static bool Check(UpdatePageViewModel page)
        {
            var done = new ManualResetEventSlim();
            page.CheckForUpdateComplete += (sender, args) => done.Set();
            page.StartUpdateCheck();
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            return page.NeedToShow();
        }

        [Fact]
        public void UpdatePage_NoUpdateIsNotShown_ANewerVersionIsOffered()
        {
            // Before Serve is called, the check must find no newer version.
            Assert.False(Check(new UpdatePageViewModel(_applicationSettings, null)));

            // Version 99.0 is above the program's version, so the next check offers it.
            _server.Serve(new Version(99, 0), new Uri("https://update.vendor.example/latest"));

            Assert.True(Check(new UpdatePageViewModel(_applicationSettings, null)));
        }

        [Fact]
        public void UpdatePage_ShownTheThirdTime_ResetsThePremiumCounterWhereOptionsKeepsIt()
        {
            // Options.Instance is replaced and written to the registry, so a fresh Options reads
            // whatever the page writes back. SuppressFinalize keeps these instances' finalizers
            // from running later in the run.
            var options = Options.Instance = new Options { PremiumPackAlreadyShownTimes = 5 };
            GC.SuppressFinalize(options);
            options.WriteToRegistry();
            // Starting at 2 makes Show the third showing. After it, the premium counter is reset
            // to 0 and the update counter stored as 3.
            _applicationSettings.UpdateAlreadyShownTimes = 2;

            new UpdatePageViewModel(_applicationSettings, null).Show();

            var read = new Options();
            GC.SuppressFinalize(read);
            Assert.Equal(0, read.PremiumPackAlreadyShownTimes);
            Assert.Equal(3, new ApplicationSettings(ApplicationSettings.ApplicationType.Release).UpdateAlreadyShownTimes);
        }

        [Fact]
        public void UpdateWindow_NoServer_EmbeddedSettings_ShownOnceAWeek_UpdateRunsTheInstallerAndEnds()
        {
            // The update settings come from the content determinator, which chooses between the
            // remote URL and the embedded default resource. The test's name expects the embedded
            // one here.
            var content = new ContentDeterminator(new RemoteContentRetriever("https://update.vendor.example/settings/fvd_product_settings.json"),
                new LocalContentRetriever("Common.Resources.DefaultSettings.default_update_settings.json"), new WebSettingsValidator()).GetContent();
            var registry = new RegistrySettings(Product);
            var detector = new NotificationAfterInstallationDetector(registry);
            var shutdown = new Ending();
            var clock = new Clock();
            var model = new UpdateWindowModel(new WebSettings(content).Settings["Start_Product_Update"], registry, clock,
                new OnlineInstallerUpdaterFactory(detector, new OnlineInstallerRunner("en"), shutdown).CreateInstance(), detector, _applicationSettings,
                GAnalyticsAsyncCollector.Create("UA-00000000-0", "client-1", () => false, observableCollection: null, visitPageParamsFunc: null));
            var window = new UpdateWindowViewModel(registry, model, clock);
            var clicked = 0;
            window.UpdateButtonClicked += (sender, args) => clicked++;

            // Shown first; after Shown, still hidden six days later and shown again at seven,
            // which gives a weekly interval measured on the clock.
            Assert.True(window.NeedToShow);
            window.Shown();
            clock.Now = clock.Now.AddDays(6);
            Assert.False(window.NeedToShow);
            clock.Now = clock.Now.AddDays(1);
            Assert.True(window.NeedToShow);

            // One click raises UpdateButtonClicked once and, through the online-installer updater,
            // requests one shutdown.
            window.UpdateCommand.Execute(null);

            Assert.Equal((1, 1), (clicked, shutdown.Calls));
            // Once an update has run, the window stays hidden even thirty days later.
            clock.Now = clock.Now.AddDays(30);
            Assert.False(window.NeedToShow);
        }
    }

    /// <summary>
    /// The update page as the main view model makes it and starts it at start.
    /// </summary>
    public class UpdatePageInMainWindowTests : EngineTests
    {
        /// <summary>
        /// Holds the check until the test listens to the main view model.
        /// </summary>
        private class Held : DelegatingHandler
        {
            /// <summary>
            /// Blocks every request until set, so the check cannot complete before the test
            /// listens.
            /// </summary>
            public readonly ManualResetEventSlim Gate = new ManualResetEventSlim();
            public Held(HttpMessageHandler inner) : base(inner) { }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Gate.Wait();
                return base.SendAsync(request, cancellationToken);
            }
        }

        private MainViewModel Start()
        {
            // Wraps the update server that EngineTests provides, so the gate sits in front of its
            // answers.
            var held = new Held(_updateServer);
            AppUpdater.HttpClient = new HttpClient(held);
            var main = Main(_manager);
            var notices = 0;
            // Counts only IsUpdatePageVisible notices. The gate opens after this handler is
            // attached, then the test waits for exactly one notice.
            main.PropertyChanged += (sender, args) => notices += args.PropertyName == "IsUpdatePageVisible" ? 1 : 0;
            held.Gate.Set();
            WaitFor(() => notices == 1);
            return main;
        }

        [Fact]
        public void MainWindow_ShowsTheUpdatePageForANewerVersionOnly_CountingTheShowing()
        {
            // The showing counter may grow only when the page becomes visible, so it is compared
            // before and after each start.
            var shown = _applicationSettings.UpdateAlreadyShownTimes;
            Assert.False(Start().IsUpdatePageVisible);
            Assert.Equal(shown, _applicationSettings.UpdateAlreadyShownTimes);

            _updateServer.Serve(new Version(99, 0), new Uri("https://update.vendor.example/latest"));

            Assert.True(Start().IsUpdatePageVisible);
            Assert.Equal(shown + 1, _applicationSettings.UpdateAlreadyShownTimes);
        }
    }
}
