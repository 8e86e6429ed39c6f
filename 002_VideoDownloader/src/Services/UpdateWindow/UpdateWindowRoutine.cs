/*
 * Shows an update prompt after the main window is up. The work is queued on the current dispatcher
 * at application-idle priority. There it builds settings from a remote JSON retriever, a built-in
 * resource retriever and a validator joined by a content determinator. It then wires installer,
 * registry and analytics objects into an update window model and view model, and shows the
 * presenter with the main window. Clicking the update button sets IsUpdateButtonClicked and closes
 * the window.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Common;
using Common.DravotoUpdateWindow;
using Common.Interfaces;
using Common.Models;
using Common.Services;
using Common.Services.ContentProcessing;
using GAnalytics;
using GAnalytics.GAnalytics;
using GAnalytics.Common;
using GAnalytics.Parameters;
using VideoDownloader.Tools;
using WebSettings=Common.Models.WebSettings;

namespace VideoDownloader.Services.UpdateWindow
{
    public class UpdateWindowRoutine : IUpdateWindowRoutine
    {
        private readonly Window _mainWindow;
        private readonly ApplicationSettings _applicationSettings;

        public UpdateWindowRoutine(Window mainWindow, ApplicationSettings applicationSettings)
        {
            _mainWindow = mainWindow;
            _applicationSettings = applicationSettings;
        }

        public bool IsUpdateButtonClicked { get; private set; }

        /// <summary>
        /// Returns at once, so IsUpdateButtonClicked is still false right after the call.
        /// CurrentDispatcher belongs to the calling thread, so this must be called on the UI
        /// thread, where a dispatcher loop runs the queued work.
        /// </summary>
        public void ShowIfNeededAsync()
        {
            //this is required to show Update Window after main window is shown
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var remoteRetriever = new RemoteContentRetriever("https://update.vendor.example/settings/fvd_product_settings.json");
                var localRetriever = new LocalContentRetriever("Common.Resources.DefaultSettings.default_update_settings.json");
                var settingsValidator = new WebSettingsValidator();
                var contentDeterminator = new ContentDeterminator(remoteRetriever, localRetriever, settingsValidator);
                var webSettings = new WebSettings(contentDeterminator.GetContent());
                var registrySettings = new RegistrySettings("DorteTra");
                var installationDetector = new NotificationAfterInstallationDetector(registrySettings);
                var installerRunner = new OnlineInstallerRunner(LanguageMapper.ResolveLanguage(System.Globalization.CultureInfo.CurrentCulture));
                var installerUpdaterFactory = new OnlineInstallerUpdaterFactory(installationDetector, installerRunner, new QuickVideoDownloaderShutdown(System.Windows.Application.Current));
                // A new GUID is made on every call. IsStatisticsInstalled is passed as a lambda,
                // so it is read whenever the collector invokes it, not captured here.
                AnalyticsCollectorBase analyticsCollector = GAnalyticsAsyncCollector.Create("UA-00000000-0", Guid.NewGuid().ToString(), () => _applicationSettings.IsStatisticsInstalled, observableCollection: null, visitPageParamsFunc: null);
                var updateWindowModel = new UpdateWindowModel(webSettings.Settings["Start_Product_Update"], registrySettings, new CurrentTimeProvider(), installerUpdaterFactory.CreateInstance(), installationDetector, _applicationSettings, analyticsCollector);
                var updateWindowViewModel = new UpdateWindowViewModel(registrySettings, updateWindowModel, new CurrentTimeProvider());
                var updateWindow = new UpdateWindowPresenter(updateWindowViewModel);
                // The flag is only ever set to true and never reset.
                updateWindowViewModel.UpdateButtonClicked += (sender, args) =>
                {
                    IsUpdateButtonClicked = true;
                    updateWindow.Close();
                };
                updateWindow.Show(_mainWindow);
            }));
        }
    }
}
