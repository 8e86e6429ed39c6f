/*
 * Update page that checks whether a newer build of this application is available for the current
 * assembly version and culture. Before the newest version is downloaded, and when the page is
 * shown with the shown-count setting at exactly 3, it resets several display counters. Four of
 * those counters and "currentRun" are kept machine-wide in the registry, and one is kept through
 * Options.
 */
using System;
using System.Globalization;
using System.Reflection;
using Analytics;
using Common;
using Common.Advertising;
using Common.Advertising.Pages.ViewModel;
using Common.Tools;
using FmUpdater;
using GAnalytics;
using RalsaBex.Models;

namespace VideoDownloader.ViewModels
{
    public class UpdatePageViewModel : UpdatePageBase
    {
        private readonly IRegedit _regedit;
        public UpdatePageViewModel(ApplicationSettings applicationSettings, AnalyticsCollectorBase collector)
            : base(applicationSettings, collector)
        {
            // The counters live under HKEY_LOCAL_MACHINE, so they are shared by every user on the
            // machine.
            _regedit = new Regedit(Hive.HkeyLocalMachine, ConstantPaths.WorkDownloaderRegistryKey);
        }

        public override string NewVersionIsAvailable => DorteTra.NewVersionIsAvailable;

        protected override UpdateStatus GetUpdateStatus(CultureInfo culture)
        {
            // The running assembly's version is what the update check compares against.
            return AppUpdater.CheckForUpdate(AppType.VideoDownloader, Assembly.GetExecutingAssembly().GetName().Version, culture);
        }

        protected override void DownloadLatestVersion()
        {
            // Counters are reset before the base download starts.
            SetCounters();

            base.DownloadLatestVersion();
        }

        private void SetCounters()
        {
            // The five machine counters are set to 0 in one session. The using block closes it even
            // if a write throws.
            using (var session = _regedit.OpenSession())
            {
                session.SetValue("DravotoAudioConverter_alreadyShowNum", 0);
                session.SetValue("DravotoMusicBox_alreadyShowNum", 0);
                session.SetValue("DravotoVideoConverter_alreadyShowNum", 0);
                session.SetValue("DravotoYouTubeToMP3Boom_alreadyShowNum", 0);
                session.SetValue("currentRun", 0);
            }
            // The premium pack's counter is kept by Options, under the current user.
            Options.Instance.PremiumPackAlreadyShownTimes = 0;
            Options.Instance.WriteToRegistry();
        }

        public override void Show()
        {
            base.Show();

            // The check is for equality, so the reset runs only when the count is exactly 3 and
            // not on later shows.
            if (_applicationSettings.UpdateAlreadyShownTimes == 3)
            {
                SetCounters();
            }
        }

        /// <summary>
        /// A pack URI that points to an image resource in another assembly.
        /// </summary>
        public override string ImageSource   =>
            "/DorteTra;component/DorteTra/Resources/New-downloader.png";

        public override string TextForeground => "#349bc8";
    }
}
