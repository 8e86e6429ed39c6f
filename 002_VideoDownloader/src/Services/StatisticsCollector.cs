/*
 * Gathers named values about the machine, the program and a user's video or playlist choice into
 * one dictionary, then serializes it to XML bytes and hands them to a sender that can be swapped
 * out. The builder fills the fixed environment fields in its constructor, and optional calls add
 * selection and media fields. GetCollector returns the collector, and its SendMessage does the
 * sending. The builder and its collector share that one dictionary, so fields added after
 * GetCollector still reach a later SendMessage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Common;
using FMDownloaderSDK;
using NLog;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Settings;
using VideoDownloader.Tools;
using VideoDownloader.Tools.Interfaces;

namespace VideoDownloader.Services
{
    public class StatisticsCollectorBuilder
    {
        /// <summary>
        /// This is the single collector that every builder call writes into; GetCollector returns
        /// this same instance rather than a copy.
        /// </summary>
        private readonly StatisticsCollector _collector;

        public StatisticsCollectorBuilder(IBrowserInfo browserInfo, ISystemInfo systemInfo)
        {
            // Starting with a DummyStatisticsSender means SendMessage has a sender even if
            // WithStatisticsSender is never called.
            _collector = new StatisticsCollector
            {
                StatisticsSender = new DummyStatisticsSender()
            };

            // A fresh Guid is made for each builder, so each builder instance reports its own
            // session.
            _collector.Add(CollectorFieldNames.SessionID, Guid.NewGuid());
            _collector.Add(CollectorFieldNames.ProgramName, ApplicationSettings.CurrentApplication.GetDescription());
            _collector.Add(CollectorFieldNames.Guid, ApplicationSettings.Instance.UserID);
            // Stored as the primary screen's width and height joined by a semicolon, e.g.
            // 1920;1080.
            _collector.Add(CollectorFieldNames.ScreenResolution, Screen.PrimaryScreen.Bounds.Width + ";" + Screen.PrimaryScreen.Bounds.Height);
            _collector.Add(CollectorFieldNames.ProgramVersion, ApplicationSettings.Instance.Version);
            _collector.Add(CollectorFieldNames.OSVersion, systemInfo.OsVersion);
            _collector.Add(CollectorFieldNames.Is64BitOS, systemInfo.Is64Bit);
            _collector.Add(CollectorFieldNames.IEVersion, browserInfo.GetIEVersion());
            _collector.Add(CollectorFieldNames.FirefoxVersion, browserInfo.GetFirefoxVersion());
            _collector.Add(CollectorFieldNames.ChromeVersion, browserInfo.GetChromeVersion());
            _collector.Add(CollectorFieldNames.CPU_Name, systemInfo.CpuName);
            _collector.Add(CollectorFieldNames.TotalRAM, systemInfo.TotalRam);
            _collector.Add(CollectorFieldNames.IsGenuineWindows, systemInfo.IsGenuineWindows());
            _collector.Add(CollectorFieldNames.ProxyEnable, UserSettings.Instance.ProxyEnabled);
            _collector.Add(CollectorFieldNames.IsNewUser, ApplicationSettings.Instance.IsFirstRun);
        }

        /// <summary>
        /// Replaces the default sender and returns the builder so that calls can be chained.
        /// </summary>
        public StatisticsCollectorBuilder WithStatisticsSender(IStatisticsSender statisticsSender)
        {
            _collector.StatisticsSender = statisticsSender;
            return this;
        }

        public StatisticsCollectorBuilder AddToCollector(string name, object o)
        {
            _collector.Add(name, o);
            return this;
        }

        /// <summary>
        /// Appends each item's string form followed by a semicolon, so a and b give "a;b;". An
        /// empty sequence still adds the name, with an empty string.
        /// </summary>
        public StatisticsCollectorBuilder AddCollectionToCollector(string name, IEnumerable<object> objects)
        {
            var strBuilder = new StringBuilder();
            foreach (var o in objects)
            {
                strBuilder.Append(o + ";");
            }
            _collector.Add(name, strBuilder.ToString());
            return this;
        }

        public IStatisticsCollector GetCollector()
        {
            return _collector;
        }

        public StatisticsCollectorBuilder SetVideoSelectionResult(VideoSelectionResult result)
        {
            // Seconds are written as an invariant-culture string, so 90.5 s becomes 90.5 under any
            // locale rather than 90,5.
            _collector.Add(CollectorFieldNames.Duration, result.Duration.TotalSeconds.ToString(CultureInfo.InvariantCulture));

            // Convert actions also record the target type, joined by an underscore after the
            // action's name; other actions store only the name.
            if (result.SelectedAction == TaskAction.Convert)
            {
                _collector.Add(CollectorFieldNames.SelectedAction, result.SelectedAction + "_" + result.OutputType.ToConversionType());
            }
            else
            {
                _collector.Add(CollectorFieldNames.SelectedAction, result.SelectedAction.ToString());
            }

            _collector.Add(CollectorFieldNames.SelectedQuality, result.QualityInfo.m_qualityID);

            SetMediaInfoData(result.AbstractVideoInfo);
            return this;
        }

        public StatisticsCollectorBuilder SetMediaInfoData(AbstractInfo mediaInfo)
        {
            _collector.Add(CollectorFieldNames.Url, mediaInfo.m_url);
            _collector.Add(CollectorFieldNames.SiteID, mediaInfo.m_siteID.ToString(CultureInfo.InvariantCulture));
            _collector.Add(CollectorFieldNames.UrlType, mediaInfo.GetUrlType());

            AddKeywords(mediaInfo);
            return this;
        }

        /// <summary>
        /// Walks the media info with a keyword visitor and adds VideoKeywords only when it found
        /// any, so the field is left out rather than stored empty.
        /// </summary>
        private void AddKeywords(AbstractInfo mediaInfo)
        {
            KeyWordsFromInfo keyWordsFromInfo = new KeyWordsFromInfo();
            mediaInfo.Visit(keyWordsFromInfo);

            if (keyWordsFromInfo.HasKeywords()) AddCollectionToCollector(CollectorFieldNames.VideoKeywords, keyWordsFromInfo.Keywords());
        }


        public StatisticsCollectorBuilder SetPlaylistSelectionResult(PlaylistSelectionResult result)
        {
            if (result.SelectedAction == TaskAction.Convert)
            {
                _collector.Add(CollectorFieldNames.SelectedAction, result.SelectedAction + "_" + result.OutputType.ToConversionType());
            }
            else
            {
                // Unlike the video variant, this stores the enum value itself rather than its
                // ToString result.
                _collector.Add(CollectorFieldNames.SelectedAction, result.SelectedAction);
            }
            _collector.Add(CollectorFieldNames.SelectedQuality, result.SelectedQuality);

            SetMediaInfoData(result.AbstractVideoInfo);
            return this;
        }
    }

    [Serializable]
    public class StatisticsCollector : IStatisticsCollector
    {
        [NonSerialized]
        public static Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly SerializableDictionary<string, object> _dataToSend = new SerializableDictionary<string, object>();

        /// <summary>
        /// Must be set before SendMessage is called; the builder supplies a default.
        /// </summary>
        public IStatisticsSender StatisticsSender { get; set; }

        public void Add(string name, object o)
        {
            _dataToSend.Add(name, o);
        }

        /// <summary>
        /// Serializes the whole dictionary on each call and sends it; if serialization fails, the
        /// sender still receives an empty array.
        /// </summary>
        public void SendMessage()
        {
            var xml = GetSerializedParameters();

            StatisticsSender.Send(xml);
        }

        /// <summary>
        /// Returns the dictionary's XML form as bytes, or logs the exception and returns a
        /// zero-length array if serialization throws.
        /// </summary>
        private byte[] GetSerializedParameters()
        {
            var result = new MemoryStream();

            try
            {
                var serializer = new XmlSerializer<SerializableDictionary<string, object>>();

                serializer.Serialize(result, _dataToSend);

                return result.ToArray();
            }
            catch (Exception e)
            {
                Logger.ErrorException("StatisticsCollector serialization failed: ", e);
            }

            return new byte[0];
        }
    }
}
