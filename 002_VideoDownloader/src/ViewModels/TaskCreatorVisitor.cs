/*
 * Builds the download task that matches the kind of video info it visits and exposes it through
 * Task. Single videos become a VideoTask, while lists, lists of lists and user channels all become
 * a PlaylistTask, and full episodes become an EpisodesTask. Before building each task, the visitor
 * rewrites the shared selection result's VideoQualityInfoMap for that kind. Video and playlist
 * tasks get a Completed handler that sends one analytics event and then unsubscribes itself. Task
 * holds nothing until a Visit method has run.
 */
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Analytics.Events.FVD;
using Common;
using Common.Features;
using DownloaderCommon.Actions;
using FMDownloaderSDK;
using VideoDownloader.Model;
using VideoDownloader.Model.Services;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.Model.TaskManagers;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Tools;

namespace VideoDownloader.ViewModels
{
    public class TaskCreatorVisitor : IInfoVisitor
    {
        private readonly IHierarchicalQueueN _parentQueue;
        private readonly ISubtaskInfo _info;
        private readonly AbstractSelectionResult _selectionResult;
        private readonly IBusinessFeature _brandingFeature;
        private readonly WatermarkService _watermarkService;
        private readonly ApplicationSettings _applicationSettings;
        private readonly IAnalytics _analytics;
        /// <summary>
        /// Computed once in the constructor, so every task this visitor creates uses the branding
        /// decision made at construction time.
        /// </summary>
        private readonly bool _addBranding;

        #region Constructor

        /// <summary>
        /// parentQueue is optional and is passed only to playlist tasks; video and episode tasks
        /// never receive it.
        /// </summary>
        public TaskCreatorVisitor(ISubtaskInfo info, AbstractSelectionResult selectionResult,
            IBusinessFeature brandingFeature, WatermarkService watermarkService,
            ApplicationSettings applicationSettings, IAnalytics analytics,
            IHierarchicalQueueN parentQueue = null)
        {
            _parentQueue = parentQueue;
            _info = info;
            _selectionResult = selectionResult;
            _brandingFeature = brandingFeature;
            _watermarkService = watermarkService;
            _applicationSettings = applicationSettings;
            _analytics = analytics;

            _addBranding = _brandingFeature.IsApplicable();
        }

        #endregion

        #region IInfoVisitor

        public void Visit(SingleVideoInfo info)
        {
            CreateVideoTask();
        }

        /// <summary>
        /// This overload and the two after it all produce a playlist task, so they share one
        /// creation path and one completion handler.
        /// </summary>
        public void Visit(ListVideoInfo info)
        {
            CreatePlaylistTask();
        }

        public void Visit(ListListVideoInfo info)
        {
            CreatePlaylistTask();
        }

        public void Visit(UserChannelInfo info)
        {
            CreatePlaylistTask();
        }

        public void Visit(FullEpisodeInfo info)
        {
            CreateEpisodeTask();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each Visit call replaces this value, so reading it after a second Visit returns only the
        /// newest task.
        /// </summary>
        public ITask Task { get; private set; }

        #endregion

        #region Private Methods

        private void CreateVideoTask()
        {
            // The map holds exactly one entry: the single video and its chosen quality. Both casts
            // throw InvalidCastException unless the selection result is a VideoSelectionResult and
            // its AbstractVideoInfo is a SingleVideoInfo.
            _selectionResult.VideoQualityInfoMap = new Dictionary<SingleVideoInfo, QualityInfo>
            {
                {(SingleVideoInfo) _selectionResult.AbstractVideoInfo, ((VideoSelectionResult) _selectionResult).QualityInfo}
            };
            Task = new VideoTask(_info, (VideoSelectionResult) _selectionResult, _brandingFeature,
                _addBranding, _watermarkService, _applicationSettings, _analytics);
            Task.Completed += OnVideoTaskCompleted;
        }

        private void OnVideoTaskCompleted(object sender, DownloaderCommon.CustomEventArgs.CompletedEventArgs e)
        {
            // The analytics event is sent only when _info is a TaskInfo, but the handler
            // unsubscribes in every case.
            if (_info is TaskInfo taskInfo)
            {
                long fileSize = taskInfo.SelectedQuality.m_size;
                // A size of 0 is treated as unknown, so the length of the finished output file is
                // used instead; if that file does not exist, 0 is reported.
                if (fileSize == 0)
                {
                    var fi = new System.IO.FileInfo(Task.Info.OutputName);
                    if (fi.Exists)
                    {
                        fileSize = fi.Length;
                    }
                }
                // Strips the leading dot, so ".mp4" becomes "mp4"; with no output type, the value
                // is an empty string.
                string fileExtension = Task.Info.OutputType?.GetFileExtension().TrimStart('.') ?? string.Empty;
                var videoDuration = taskInfo?.Duration.ToString();      
                var eventFvdVideoDownload = new FvdVideoDownloadEvent(fileSize, fileExtension,
                    taskInfo?.SelectedQuality?.m_video.Width ?? 0,
                    taskInfo?.SelectedQuality?.m_video.Height ?? 0,
                    videoDuration);
                _analytics.HandleEvent(eventFvdVideoDownload);
            }

            // Unsubscribing here means the event is sent at most once per task, even if Completed
            // is raised again.
            Task.Completed -= OnVideoTaskCompleted;
        }

        private void CreatePlaylistTask()
        {
            // Playlist tasks start with an empty map instead of a prefilled one.
            _selectionResult.VideoQualityInfoMap = new Dictionary<SingleVideoInfo, QualityInfo>();
            Task = new PlaylistTask(_parentQueue, _info, (PlaylistSelectionResult)_selectionResult,
                _watermarkService, _applicationSettings, _analytics);
            Task.Completed += OnPlaylistTaskCompleted;
        }

        private void OnPlaylistTaskCompleted(object sender, DownloaderCommon.CustomEventArgs.CompletedEventArgs e)
        {
            var playlistTaskInfo = _info as PlaylistTaskInfo;
            // When e.Result is not a PlaylistTaskAnalyticInfo, this is null and count, size and
            // duration fall back to 0 or null.
            var playlistTaskAnalyticsInfo = e.Result as PlaylistTaskAnalyticInfo;

            int videoWidth = 0, videoHeight = 0;
            // An Unable quality, or info that is not PlaylistTaskInfo, reports a width and height
            // of 0 x 0.
            if (playlistTaskInfo != null && playlistTaskInfo.PlaylistQuality != PlaylistQuality.Unable)
            {
                videoWidth = playlistTaskInfo.PlaylistQuality.GetVideoSize().Width;
                videoHeight = playlistTaskInfo.PlaylistQuality.GetVideoSize().Height;
            }

            var eventStopPlaylistDownload = new StopPlaylistDownloadEvent(videoWidth, videoHeight)
            {
                CountVideo = playlistTaskAnalyticsInfo?.VideoCount ?? 0,
                Duration = playlistTaskAnalyticsInfo?.Duration.ToString(),
                Format = playlistTaskInfo?.OutputType?.GetFileTypeUpperCase(),
                Size = playlistTaskAnalyticsInfo?.Size ?? 0
            };
            _analytics.HandleEvent(eventStopPlaylistDownload);

            Task.Completed -= OnPlaylistTaskCompleted;
        }

        private void CreateEpisodeTask()
        {
            _selectionResult.VideoQualityInfoMap = CreateQualityInfoDictionary(((VideoSelectionResult)_selectionResult).QualityInfo);
            // No Completed handler is attached, so no analytics event is sent when an episode task
            // finishes.
            Task = new EpisodesTask(_info, _selectionResult, _brandingFeature, _addBranding,
                _watermarkService, _applicationSettings, _analytics);
        }

        private Dictionary<SingleVideoInfo, QualityInfo> CreateQualityInfoDictionary(QualityInfo qualityInfo)
        {
            var qualityInfoMap = new Dictionary<SingleVideoInfo, QualityInfo>();
            // Throws InvalidCastException unless the selected video info is a FullEpisodeInfo.
            foreach (SingleVideoInfo videoInfo in ((FullEpisodeInfo)_selectionResult.AbstractVideoInfo).m_videoInfo)
            {
                // Episodes with no quality carrying the selected ID are skipped. For example, with
                // three episodes where one lacks that ID, the map gets two entries.
                var selectedQualityInfo = GetQualityInfoByQualityId(videoInfo.VideoLink, qualityInfo);
                if (selectedQualityInfo != null)
                {
                    // Dictionary.Add throws ArgumentException if the same videoInfo appears twice
                    // in the episode list.
                    qualityInfoMap.Add(videoInfo, selectedQualityInfo);
                }
            }

            return qualityInfoMap;
        }

        private static QualityInfo GetQualityInfoByQualityId(IEnumerable<QualityInfo> qualities, QualityInfo qualityInfo)
        {
            // Matches by quality ID alone and returns the first hit, or null when no quality has
            // that ID.
            return qualities.FirstOrDefault(quality => quality.m_qualityID == qualityInfo.m_qualityID);
        }

        #endregion
    }
}
