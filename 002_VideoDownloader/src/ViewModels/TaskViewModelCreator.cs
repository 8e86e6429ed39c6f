/*
 * Builds the view model for one selection result, picking the type through the visitor pattern. A
 * playlist selection gets a PlaylistTaskInfo and a PlaylistViewModel, while a video selection gets
 * a TaskInfo and a TaskViewModel. Covers, managers, settings and services given to the constructor
 * are passed through unchanged to whichever view model is built.
 */
using System.Drawing;
using Analytics;
using Common.Features;
using Common.ViewModels;
using RalsaBex;
using VideoDownloader.Model;
using VideoDownloader.Model.Services;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;

namespace VideoDownloader.ViewModels
{
    internal class TaskViewModelCreator : ISelectionResultVisitor
    {
        private readonly Bitmap _cover;
        private readonly Bitmap _originalSizeCover;
        private readonly ViewModelBase _parent;
        private readonly IBusinessFeature _brandingFeature;
        private readonly IUserSettings _userSettings;
        private readonly DownloadManager _downloadManager;
        private readonly IOptions _options;
        private readonly WatermarkService _watermarkService;
        private readonly Common.ApplicationSettings _applicationSettings;
        private readonly IAnalytics _analytics;

        #region Constructor

        public TaskViewModelCreator(Bitmap cover, Bitmap originalSizeCover,
            ViewModelBase parent, IBusinessFeature brandingFeature,
            IUserSettings userSettings, DownloadManager downloadManager, IOptions options,
            WatermarkService watermarkService, Common.ApplicationSettings applicationSettings,
            IAnalytics analytics)
        {
            _cover = cover;
            _originalSizeCover = originalSizeCover;
            _parent = parent;
            _brandingFeature = brandingFeature;
            _userSettings = userSettings;
            _downloadManager = downloadManager;
            _options = options;
            _watermarkService = watermarkService;
            _applicationSettings = applicationSettings;
            _analytics = analytics;
        }

        #endregion

        public void Visit(PlaylistSelectionResult selectionResult)
        {
            // The realtime-extract setting is read here, once, when the info object is created.
            var info = new PlaylistTaskInfo(selectionResult, _applicationSettings.UseRealtimeExtractIfAvailable);
            ViewModel = new PlaylistViewModel(_cover, _originalSizeCover, _downloadManager, info,
                selectionResult, _brandingFeature, _userSettings, _options, _watermarkService,
                _applicationSettings, _analytics);
        }

        public void Visit(VideoSelectionResult selectionResult)
        {
            var info = new TaskInfo(selectionResult, _applicationSettings.UseRealtimeExtractIfAvailable, false);

            // Only the single-video view model gets Parent assigned; the playlist view model is
            // built without one.
            ViewModel = new TaskViewModel(_cover, _originalSizeCover, selectionResult, info, _brandingFeature, _userSettings, _downloadManager, _options,
            _watermarkService, _applicationSettings, _analytics)
            {
                Parent = _parent
            };
        }

        #region IVisitor

        /// <summary>
        /// Stays null until a Visit method runs, and each Visit replaces it.
        /// </summary>
        public ITaskViewModel ViewModel { get; private set; }

        #endregion
    }
}
