using System;
using System.Drawing;
using System.Threading;
using System.Windows.Input;
using Analytics;
using Common;
using Common.Commands;
using Common.Features;
using DownloaderCommon;
using DownloaderCommon.CustomEventArgs;
using RalsaBex;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.History;
using VideoDownloader.Model.Services;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Persistent;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// The row of one video (or of one episode in parts): it follows its task's state, action and
    /// figures. Like the playlist row, it hands its task's calls to the thread pool so the UI
    /// thread does not wait.
    /// </summary>
    public class TaskViewModel : ElementViewModel
    {
        private readonly ITask _task;
        private readonly IBusinessFeature _brandingFeature;
        private readonly IUserSettings _userSettings;
        private readonly DownloadManager _downloadManager;
        private readonly IOptions _options;
        private readonly WatermarkService _watermarkService;
        private readonly ApplicationSettings _applicationSettings;
        private readonly IAnalytics _analytics;
        private State _state;
        private TaskAction _currentAction;
        private int _progress;
        private double _speed;
        private double _size;
        private TimeSpan _estimatedTime;

        public TaskViewModel(Bitmap cover, VideoSelectionResult selectionResult, TaskInfo info,
            IBusinessFeature brandingFeature, IUserSettings userSettings, DownloadManager downloadManager, IOptions options,
            WatermarkService watermarkService, ApplicationSettings applicationSettings, IAnalytics analytics)
            : this(cover, cover, selectionResult, info, brandingFeature, userSettings, downloadManager, options,
                watermarkService, applicationSettings, analytics)
        {
        }

        public TaskViewModel(Bitmap cover, Bitmap originalSizeCover, VideoSelectionResult selectionResult, TaskInfo info,
            IBusinessFeature brandingFeature, IUserSettings userSettings, DownloadManager downloadManager, IOptions options,
            WatermarkService watermarkService, ApplicationSettings applicationSettings, IAnalytics analytics)
        {
            _brandingFeature = brandingFeature;
            _userSettings = userSettings;
            _downloadManager = downloadManager;
            _options = options;
            _watermarkService = watermarkService;
            _applicationSettings = applicationSettings;
            _analytics = analytics;

            var creator = new TaskCreatorVisitor(info, selectionResult, brandingFeature, watermarkService, applicationSettings, analytics);
            selectionResult.AbstractVideoInfo.Visit(creator);
            _task = creator.Task;
            _task.StateChanged += (sender, e) => State = e.State;
            _task.ActionChanged += (sender, e) => CurrentAction = e.Action;
            _task.ProgressChanged += TaskProgressChanged;
            _task.SizeChanged += (sender, e) => Size = e.Size;
            _task.Completed += TaskCompleted;
            _task.QueueItemCompleted += (sender, e) => OnQueueItemCompleted(this, e);

            IsAdult = info.IsAdult;
            URL = info.Url;
            SiteID = info.SiteID;
            Title = info.Title;
            Duration = info.Duration;
            CoverType = userSettings.HideAdultThumbs && IsAdult ? CoverType.Forbidden : CoverType.AdultOriginal;
            IsSiteIconShowed = !IsAdult || !userSettings.HideAdultThumbs;
            Cover = cover;
            OriginalSizeCover = originalSizeCover;
            Size = _task.Size;
            _currentAction = _task.CurrentAction;
            _state = _task.State;
        }

        public override ITask Task => _task;

        public bool IsSingleVideoTask => _task is VideoTask;

        public override State State
        {
            get { return _state; }
            set
            {
                if (value == null || value == _state) return;
                _state = value;
                if (_state == State.Error) Error = _task.Error;
                OnPropertyChanged("State");
                OnPropertyChanged("IsFailed");
                OnPropertyChanged("IsFinished");
                OnPropertyChanged("IsWorking");
                OnPropertyChanged("IsPaused");
                OnPropertyChanged("PlayFileCommand");
                OnPropertyChanged("OpenFolderCommand");
            }
        }

        public override TaskAction CurrentAction
        {
            get { return _currentAction; }
            set
            {
                if (value == _currentAction) return;
                _currentAction = value;
                OnPropertyChanged("CurrentAction");
                OnPropertyChanged("IsDownloading");
            }
        }

        public override int SpeedLimit
        {
            set { _task.SpeedLimit = value; }
        }

        public override bool IsFailed => State == State.Error;
        public override bool IsFinished => State == State.Finished;
        public override bool IsWorking => State == State.Working;
        public override bool IsPaused => State == State.Paused;
        public override bool IsDownloading => CurrentAction == TaskAction.Download;
        public override int WorkingTasksCount => _task.WorkingTasksCount;

        public ICommand PauseCommand => new DelegateCommand(Pause);
        public ICommand ResumeCommand => new DelegateCommand(Resume);
        public ICommand RetryCommand => new DelegateCommand(Restart);
        public ICommand PlayFileCommand => TaskFileCommands.Play(_task);
        public ICommand OpenFolderCommand => TaskFileCommands.ShowInFolder(_task);

        public int Progress
        {
            get { return _progress; }
            private set
            {
                if (value == _progress) return;
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Kilobytes a second.
        /// </summary>
        public double Speed
        {
            get { return _speed; }
            private set
            {
                if (value.Equals(_speed)) return;
                _speed = value;
                OnPropertyChanged("Speed");
            }
        }

        /// <summary>
        /// Kilobytes.
        /// </summary>
        public double Size
        {
            get { return _size; }
            private set
            {
                if (value.Equals(_size)) return;
                _size = value;
                OnPropertyChanged("Size");
            }
        }

        public TimeSpan EstimatedTime
        {
            get { return _estimatedTime; }
            private set
            {
                if (value == _estimatedTime) return;
                _estimatedTime = value;
                OnPropertyChanged("EstimatedTime");
            }
        }

        public override void Start(object parameters = null)
        {
            ThreadPool.QueueUserWorkItem(_ => _task.Continue(0));
        }

        public override void Stop()
        {
            ThreadPool.QueueUserWorkItem(_ => _task.Stop());
        }

        public override void Pause()
        {
            ThreadPool.QueueUserWorkItem(_ => _task.Pause());
        }

        public override void Resume()
        {
            ThreadPool.QueueUserWorkItem(_ => _task.Resume());
        }

        public override void Wait()
        {
            ThreadPool.QueueUserWorkItem(_ => _task.Wait());
        }

        public override void Restart()
        {
            ThreadPool.QueueUserWorkItem(_ => _task.Restart());
        }

        /// <summary>
        /// Runs at once, because the queue needs the places it takes.
        /// </summary>
        public override int Continue(int count)
        {
            return _task.Continue(count);
        }

        /// <summary>
        /// The row waits for a free place in the queue.
        /// </summary>
        public override void StartAndQueue()
        {
            _task.Wait();
        }

        public override void Subscribe(ISubscriber viewModel)
        {
            viewModel.SubscribeToTaskViewModels(this);
        }

        public override IPersistentTask CreatePersistentTask(int queuePosition)
        {
            return new PersistentTask(_task, _brandingFeature, SaveCover(OriginalSizeCover), queuePosition, _userSettings,
                _downloadManager, _options, _watermarkService, _applicationSettings, _analytics);
        }

        private void TaskProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Progress = (int)e.Progress;
            Speed = _task.Speed;
            EstimatedTime = _task.EstimatedTime;
        }

        /// <summary>
        /// The finished download goes into the history; an adult video's file is hidden, when the
        /// user asks for that.
        /// </summary>
        private void TaskCompleted(object sender, CompletedEventArgs e)
        {
            History.Instance.Add(new HistoryItem(_task.Info, OriginalSizeCover));
            if (IsAdult && _userSettings.MakeAdultVideoHidden)
            {
                _task.MakeFilesHidden();
            }
        }
    }
}
