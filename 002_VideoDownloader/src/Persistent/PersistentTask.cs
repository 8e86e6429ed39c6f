/*
 * Captures one download task as a serializable snapshot and later rebuilds a queue entry from it.
 * The constructor keeps the task's quality map, subtask info, current action, paused flag, temp
 * file names, thumbnail path and queue position, while the services are held only in NonSerialized
 * fields. Restore is called after loading; it takes the services from the main view model and
 * builds a VideoSelectionResult and TaskInfo from the saved data. It then returns a
 * PersistentDownloadInfoViewModel whose task view model is created on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Common;
using Common.Features;
using FMDownloaderSDK;
using RalsaBex;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Services;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;
using VideoDownloader.Tools;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Persistent
{
    /// <summary>
    /// Every field not marked NonSerialized, including the dictionary's keys and values, goes
    /// through binary serialization along with the list that holds this task.
    /// </summary>
    [Serializable]
    public class PersistentTask : APersistentTask
    {
        private readonly Dictionary<SingleVideoInfo, QualityInfo> _videoQualityInfos;
        private readonly ISubtaskInfo _info;
        private readonly int _queuePosition;
        private readonly string _thumbnailPath;
        private readonly TaskAction _currentAction;
        private readonly bool _isPaused;
        // The services are not saved; Restore takes them from the main view model.
        [NonSerialized] private IBusinessFeature _brandingFeature;
        [NonSerialized] private IUserSettings _userSettings;
        [NonSerialized] private DownloadManager _downloadManager;
        [NonSerialized] private IOptions _options;
        [NonSerialized] private WatermarkService _watermarkService;
        [NonSerialized] private ApplicationSettings _applicationSettings;
        [NonSerialized] private IAnalytics _analytics;

        public PersistentTask(ITask videoTask, IBusinessFeature brandingFeature, string thumbnailPath, int queuePosition,
            IUserSettings userSettings, DownloadManager downloadManager, IOptions options,
            WatermarkService watermarkService, ApplicationSettings applicationSettings, IAnalytics analytics)
        {
            _analytics = analytics;
            _brandingFeature = brandingFeature;
            _queuePosition = queuePosition;
            _userSettings = userSettings;
            _downloadManager = downloadManager;
            _options = options;
            _watermarkService = watermarkService;
            _applicationSettings = applicationSettings;
            // Restore reads only the first key of this map and the quality stored under it.
            _videoQualityInfos = new SerializableDictionary<SingleVideoInfo, QualityInfo>(videoTask.VideoQualityInfoMap);
            _info = videoTask.Info;
            _currentAction = videoTask.CurrentAction;
            // Only the Paused state counts, and any other state is saved as false.
            _isPaused = videoTask.State == DownloaderCommon.State.Paused;
            TempFileNames = videoTask.TempPathes;
            _thumbnailPath = thumbnailPath;
        }

        public override PersistentDownloadInfoViewModel Restore(MainViewModel mainViewModel)
        {
            _brandingFeature = mainViewModel.BrandingFeature;
            _userSettings = mainViewModel.UserSettings;
            _downloadManager = mainViewModel.DownloadManager;
            _options = mainViewModel.Options;
            _watermarkService = mainViewModel.WatermarkService;
            _applicationSettings = mainViewModel.ApplicationSettings;
            _analytics = mainViewModel.Analytics;

            QualityInfo qualityInfo;
            // Restore gives up with null when the first key has no value or no subtask info was
            // saved. An empty map makes First throw instead.
            if (!_videoQualityInfos.TryGetValue(_videoQualityInfos.Keys.First(), out qualityInfo) || _info == null)
            {
                return null;
            }

            // The first key becomes the video, and its quality info combined with the saved
            // duration becomes the Link.
            var videoSelectionResult = new VideoSelectionResult(
                _videoQualityInfos.Keys.First(),
                new Link(qualityInfo, _info.Duration),
                _info.OutputName,
                _info.SelectedAction,
                _info.OutputType,
                _info.Duration,
                new PersistentParameters(_currentAction, TempFileNames, false, null) { IsPaused = _isPaused },
                _info.NeedToExportToiTunes,
                mainViewModel.AutomationViewModel.IsAutomationEnabled);

            // The realtime-extract flag comes from the settings handed over at restore time, not
            // from the snapshot.
            var taskInfo = new TaskInfo(videoSelectionResult, _applicationSettings.UseRealtimeExtractIfAvailable, false);

            // The lambda captures the fields, so it uses the services assigned at the top of
            // Restore. The thumbnail is read from disk only when the factory runs.
            Func<ITaskViewModel> createTaskViewModel = () => new TaskViewModel(
                ThumbnailTools.LoadThumbnailFromDisk(_thumbnailPath),
                videoSelectionResult,
                taskInfo,
                _brandingFeature,
                _userSettings,
                _downloadManager,
                _options,
                _watermarkService,
                _applicationSettings,
                _analytics);

            // The site ID is looked up again from the URL. The icon uses the SiteID already on
            // taskInfo, together with the user's HideAdultThumbs setting and the task's adult
            // flag.
            return new PersistentDownloadInfoViewModel(
                mainViewModel,
                UrlTools.GetSiteByUrl(taskInfo.Url, false).SiteID,
                CreateSiteIcon(taskInfo.SiteID, _userSettings.HideAdultThumbs, taskInfo.IsAdult),
                taskInfo.Title,
                taskInfo.Url,
                createTaskViewModel,
                _queuePosition);
        }
    }
}
