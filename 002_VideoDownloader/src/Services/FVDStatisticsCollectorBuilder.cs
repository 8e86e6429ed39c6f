/*
 * Builds one statistics record for the video downloader by adding named fields to the inherited
 * Collector. The constructor records session, program, system and proxy data straight away. The
 * caller then chains SetVideoSelectionResult, SetPlaylistSelectionResult or SetMediaInfoData to
 * add what the user chose and which media it was; each returns the same builder. Both selection
 * methods end by calling SetMediaInfoData, which adds keywords found by visiting the media info.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Common;
using Common.Interfaces;
using Common.Statistics;
using FMDownloaderSDK;
using VideoDownloader.Enums;
using VideoDownloader.Model;
using VideoDownloader.Settings;

namespace VideoDownloader.Services
{
    public class FVDStatisticsCollectorBuilder : StatisticsCollectorBuilderAbstract<FVDStatisticsCollectorBuilder>
    {
        /// <summary>
        /// Lets the generic base class return the derived type from its chained methods.
        /// </summary>
        protected override FVDStatisticsCollectorBuilder This
        {
            get { return this; }
        }

        public FVDStatisticsCollectorBuilder(IBrowserInfo browserInfo, ISystemInfo systemInfo, IUserSettings userSettings, ApplicationSettings applicationSettings)
            : base(applicationSettings.UserID)
        {
            // A new Guid per builder gives each record its own session value, while the Guid field
            // below holds the user ID.
            Collector.Add(CollectorFieldNames.SessionID, Guid.NewGuid());
            Collector.Add(CollectorFieldNames.ProgramName, applicationSettings.CurrentApplication.GetDescription());
            Collector.Add(CollectorFieldNames.Guid, applicationSettings.UserID);

            // Stores the primary screen size as "width;height", for example "1920;1080".
            Collector.Add(CollectorFieldNames.ScreenResolution, string.Format("{0};{1}", Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height));

            Collector.Add(CollectorFieldNames.ProgramVersion, applicationSettings.Version);

            Collector.Add(CollectorFieldNames.OSVersion, systemInfo.OsVersion);
            Collector.Add(CollectorFieldNames.Is64BitOS, systemInfo.Is64Bit);
            Collector.Add(CollectorFieldNames.IEVersion, browserInfo.GetIEVersion());
            Collector.Add(CollectorFieldNames.FirefoxVersion, browserInfo.GetFirefoxVersion());
            Collector.Add(CollectorFieldNames.ChromeVersion, browserInfo.GetChromeVersion());
            Collector.Add(CollectorFieldNames.CPU_Name, systemInfo.CpuName);
            Collector.Add(CollectorFieldNames.TotalRAM, systemInfo.TotalRam);
            Collector.Add(CollectorFieldNames.IsGenuineWindows, systemInfo.IsGenuineWindows());
            Collector.Add(CollectorFieldNames.ProxyEnable, userSettings.ProxyEnabled);

            // IsFirstRun marks the record as coming from a new user.
            Collector.Add(CollectorFieldNames.IsNewUser, applicationSettings.IsFirstRun);
        }

        public FVDStatisticsCollectorBuilder SetVideoSelectionResult(VideoSelectionResult result)
        {
            // Writes seconds with the invariant culture, so a duration of 90.5 seconds is stored
            // as "90.5" whatever the user's decimal separator is.
            Collector.Add(CollectorFieldNames.Duration, result.Duration.TotalSeconds.ToString(CultureInfo.InvariantCulture));

            // Encode also records the output format, giving "Encode_" followed by the conversion
            // type; other actions store only their name.
            if (result.SelectedAction == Model.Enums.TaskAction.Encode)
            {
                Collector.Add(CollectorFieldNames.SelectedAction, string.Format("{0}_{1}", result.SelectedAction, result.OutputType.ToConversionType()));
            }
            else
            {
                Collector.Add(CollectorFieldNames.SelectedAction, result.SelectedAction.ToString());
            }

            // The quality ID comes from the chosen quality info.
            Collector.Add(CollectorFieldNames.SelectedQuality, result.QualityInfo.m_qualityID);

            SetMediaInfoData(result.AbstractVideoInfo);

            return this;
        }

        public FVDStatisticsCollectorBuilder SetMediaInfoData(AbstractInfo mediaInfo)
        {
            Collector.Add(CollectorFieldNames.Url, mediaInfo.m_url);
            Collector.Add(CollectorFieldNames.SiteID, mediaInfo.m_siteID.ToString());
            Collector.Add(CollectorFieldNames.UrlType, mediaInfo.GetUrlType());

            AddKeywords(mediaInfo);

            return this;
        }

        /// <summary>
        /// Uses the same action format as SetVideoSelectionResult, built here by appending to the
        /// string; no duration is recorded for playlists.
        /// </summary>
        public FVDStatisticsCollectorBuilder SetPlaylistSelectionResult(PlaylistSelectionResult result)
        {
            var selectedAction = result.SelectedAction.ToString();
            if (result.SelectedAction == Model.Enums.TaskAction.Encode)
            {
                selectedAction += "_" + result.OutputType.ToConversionType();
            }
            Collector.Add(CollectorFieldNames.SelectedAction, selectedAction);
            // Playlist results supply the selected quality directly rather than through a quality
            // info object.
            Collector.Add(CollectorFieldNames.SelectedQuality, result.SelectedQuality);

            SetMediaInfoData(result.AbstractVideoInfo);

            return this;
        }

        /// <summary>
        /// Passes a KeyWordsFromInfo to the media info's Visit method to collect keywords. The
        /// field is added only when some were found, so records without keywords have no
        /// VideoKeywords entry.
        /// </summary>
        private void AddKeywords(AbstractInfo mediaInfo)
        {
            var keywordsFromInfo = new KeyWordsFromInfo();
            mediaInfo.Visit(keywordsFromInfo);
            if (keywordsFromInfo.HasKeywords())
            {
                AddToCollector(CollectorFieldNames.VideoKeywords, keywordsFromInfo.Keywords());
            }
        }
    }
}
