/*
 * Builds the settings and the analytics at startup and hands them to the downloader's builder.
 * Analytics gets one sender, the FVD Google Analytics sender, with the settings' user id as its
 * client id. The builder then takes the settings, environment provider, analytics and Raven client
 * before Please builds the program and LaunchNormal starts it.
 */
using System.Net.Http;
using System.Windows;
using Analytics;
using Analytics.Google;
using Common;
using RalsaBex.Models;
using SharpRaven;
using VideoDownloader.Services;

namespace VideoDownloader
{
    /// <summary>
    /// The program's start: the composition root with what its builder has no default for.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The same settings object feeds both the analytics and the builder.
            var applicationSettings = new ApplicationSettings(ApplicationSettings.ApplicationType.Release);
            var analytics = new Analytics.Analytics(!applicationSettings.IsStatisticsInstalled,
                new IAnalyticsSender[] { new FvdGoogleAnalyticsSender(new HttpClient(), applicationSettings.UserID.ToString()) });
            VideoDownloaderAppBuilder.Create(new NavigatorFactory())
                .WithApplicationSettings(applicationSettings)
                .WithEnvironmentProvider(new EnvironmentProviderFVD(() => Options.Instance?.EnvironmentName))
                .WithAnalytics(analytics)
                .WithRavenClient(new RavenClient())
                .Please()
                .LaunchNormal();
        }
    }
}
