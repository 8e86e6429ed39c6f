/*
 * Describes a playlist download: the page's fields are read from the wrapped list info, while the
 * action, output folder, export flag and playlist quality come from the user's selection.
 */
using System;
using System.Linq;
using FMDownloaderSDK;
using VideoDownloader.Enums;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.TaskParameter
{
    /// <summary>
    /// The task of a playlist: its folder and the quality every item takes.
    /// </summary>
    [Serializable]
    public class PlaylistTaskInfo : ISubtaskInfo
    {
        private readonly ListVideoInfo _list;

        public PlaylistTaskInfo(PlaylistSelectionResult result, bool useRealtimeExtractIfAvailable)
        {
            _list = (ListVideoInfo)result.AbstractVideoInfo;
            PlaylistQuality = result.SelectedQuality;
            SelectedAction = result.SelectedAction;
            OutputType = result.OutputType;
            OutputName = result.OutputPath;
            NeedToExportToiTunes = result.NeedToExportToiTunes;
            UseRealtimeExtractIfAvailable = useRealtimeExtractIfAvailable;
        }

        public PlaylistQuality PlaylistQuality { get; }
        public bool UseRealtimeExtractIfAvailable { get; }
        public string Url => _list.m_url;
        public string Title => _list.m_title;
        public SiteID SiteID => _list.m_siteID;
        public bool IsAdult => _list.m_siteID.IsAdult();
        /// <summary>
        /// Sums every video's length in seconds, videos later skipped for lacking a link included;
        /// 90 and 30.5 seconds give 120.5 seconds.
        /// </summary>
        public TimeSpan Duration => TimeSpan.FromSeconds(_list.m_videoInfo.Sum(video => video.m_duration));
        public TaskAction SelectedAction { get; }
        /// <summary>
        /// There is no single quality here: each item's quality is picked from PlaylistQuality when
        /// the playlist task builds its videos.
        /// </summary>
        public QualityInfo SelectedQuality => null;
        public OutputType OutputType { get; }
        public string OutputName { get; }
        public bool NeedToExportToiTunes { get; }
    }
}
