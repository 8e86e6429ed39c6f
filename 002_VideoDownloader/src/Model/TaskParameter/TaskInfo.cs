using System;
using System.IO;
using Common.Tools;
using FMDownloaderSDK;
using VideoDownloader.Enums;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.TaskParameter
{
    /// <summary>
    /// The task of one video, or of an episode's parts, and the quality chosen for it.
    /// </summary>
    [Serializable]
    public class TaskInfo : ISubtaskInfo
    {
        private readonly AbstractInfo _video;

        /// <summary>
        /// A playlist item's result names the playlist's folder, and the item's file takes its
        /// title there.
        /// </summary>
        public TaskInfo(VideoSelectionResult result, bool useRealtimeExtractIfAvailable, bool isPlaylistItem)
        {
            _video = result.AbstractVideoInfo;
            SelectedQuality = result.QualityInfo;
            SelectedAction = result.SelectedAction;
            OutputType = result.OutputType;
            Duration = result.Duration;
            NeedToExportToiTunes = result.NeedToExportToiTunes;
            UseRealtimeExtractIfAvailable = useRealtimeExtractIfAvailable;
            OutputName = isPlaylistItem
                ? Path.Combine(result.OutputPath, FilenameTools.RemoveInvalidCharsFromFileName(_video.m_title ?? string.Empty) + OutputType.GetFileExtension())
                : result.OutputPath;
        }

        public QualityInfo SelectedQuality { get; }

        /// <summary>
        /// Audio extraction takes the page's audio link, when it has one, instead of the video.
        /// </summary>
        public bool UseRealtimeExtractIfAvailable { get; }

        public QualityInfo AudioLink => (_video as SingleVideoInfo)?.AudioLink;
        public string Url => _video.m_url;
        public string Title => _video.m_title;
        public SiteID SiteID => _video.m_siteID;
        public bool IsAdult => _video.m_siteID.IsAdult();
        public TimeSpan Duration { get; }
        public TaskAction SelectedAction { get; }
        public OutputType OutputType { get; }
        public string OutputName { get; }
        public bool NeedToExportToiTunes { get; }
    }
}
