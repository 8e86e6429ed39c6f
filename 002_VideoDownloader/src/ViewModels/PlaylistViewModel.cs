/*
 * Binds one playlist download to the UI. The constructor builds a PlaylistTask from the selection
 * result through TaskCreatorVisitor and wraps each subtask in a PlaylistItemViewModel. It then
 * mirrors task and subtask events into bindable properties that raise change notifications. Every
 * add, remove or reset of Items recomputes track counts, size, duration, progress and speed, and
 * removes this view model once the list is empty. Commands pass work to the task, mostly on the
 * thread pool, or to DownloadManager for reordering within the queue. Each change of State asks
 * the parent view's dispatcher to re-query command availability.
 */
using RalsaBex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using Common;
using Common.Commands;
using Common.Mediator;
using Common.Tools;
using Common.Features;
using DownloaderCommon;
using DownloaderCommon.CustomEventArgs;
using FMDownloaderSDK;
using NLog;
using Analytics;
using VideoDownloader.Model;
using VideoDownloader.Model.CustomEventArgs;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Exceptions;
using VideoDownloader.Model.History;
using VideoDownloader.Model.Services;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Persistent;
using VideoDownloader.Properties;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;
using Timer = System.Timers.Timer;

namespace VideoDownloader.ViewModels
{
    internal class PlaylistViewModel : ElementViewModel
    {
        /// <summary>
        /// Holds one PlaylistItemViewModel per subtask of _task. Its CollectionChanged handler
        /// recomputes the playlist statistics, so adding or removing items must go through this
        /// collection.
        /// </summary>
        private ObservableCollection<PlaylistItemViewModel> _items;
        private Common.Commands.DelegateCommand _prepareToDragDropCommand;
        private readonly DownloadManager _downloadManager;
        private readonly ISubtaskInfo _info;
        private readonly AbstractSelectionResult _selectionResult;
        private readonly IBusinessFeature _brandingFeature;
        private readonly IUserSettings _userSettings;
        private readonly IOptions _options;
        private readonly WatermarkService _watermarkService;
        private readonly ApplicationSettings _applicationSettings;
        private Common.Commands.DelegateCommand _removeSelectedTaskCommand;
        private PlaylistItemViewModel _selectedItem;
        private Common.Commands.DelegateCommand _openFolderCommand;
        private DelegateCommand<PlaylistItemViewModel> _removeItemCommand;
        private Common.Commands.DelegateCommand _removeAllItemsCommand;
        private Common.Commands.DelegateCommand _removeSelectedItemsCommand;
        private Common.Commands.DelegateCommand _retryCommand;
        private Common.Commands.DelegateCommand _pauseCommand;
        private Common.Commands.DelegateCommand _resumeCommand;
        private Common.Commands.DelegateCommand _taskMoveUpCommand;
        private Common.Commands.DelegateCommand _taskMoveDownCommand;
        private Common.Commands.DelegateCommand _taskMoveTopCommand;
        private Common.Commands.DelegateCommand _taskMoveBottomCommand;
        private ICommand _testCommand;
        private TaskAction _currentAction;
        /// <summary>
        /// The task behind every command and statistic. The constructor sets it and throws unless
        /// the visitor produced a PlaylistTask, so it is non-null for the life of the object.
        /// </summary>
        private readonly PlaylistTask _task;
        private State _state;
        private TimeSpan _estimatedTime;
        /// <summary>
        /// The limit last set through SpeedLimit. SetSpeedWithConditions also reads it to decide
        /// when to show the limit instead of the measured speed.
        /// </summary>
        private int _speedLimit;
        private double _speed;
        /// <summary>
        /// Speed is published on one of every this-many progress updates, which throttles how often
        /// the Speed binding changes.
        /// </summary>
        private const int _frequencySpeedUpdate = 2;
        /// <summary>
        /// Counts progress updates since the last published speed. It is reset to 0 each time the
        /// speed is published, then incremented.
        /// </summary>
        private int _currentSpeedUpdateRun = 0;
        private double _downloadedSize;
        private double _size;
        private int _progress;
        private int _tracksCompletedNum;
        private int _tracksTotalNum;
        private int _errorTracksNum;
        private OutputType _outputType;
        private bool _isExpanded;
        private readonly IAnalytics _analytics;

        public ObservableCollection<PlaylistItemViewModel> Items
        {
            get { return _items; }
            private set { _items = value; }
        }

        /// <summary>
        /// The items the user has selected. RemoveSelectedItems removes exactly these items from
        /// both the task and Items.
        /// </summary>
        public ObservableCollection<PlaylistItemViewModel> ChoosenItems { get; set; }

        /// <summary>
        /// Uses the same bitmap as both the display cover and the original-size cover, which is
        /// later saved for persistence and history.
        /// </summary>
        public PlaylistViewModel(
            Bitmap cover,
            DownloadManager downloadManager,
            ISubtaskInfo info,
            AbstractSelectionResult selectionResult,
            IBusinessFeature brandingFeature,
            IUserSettings userSettings,
            IOptions options,
            WatermarkService watermarkService,
            ApplicationSettings applicationSettings,
            IAnalytics analytics)
            : this(cover,
                cover,
                downloadManager,
                info,
                selectionResult,
                brandingFeature,
                userSettings,
                options, 
                watermarkService,
                applicationSettings,
                analytics)
        {
        }

        public PlaylistViewModel(
            Bitmap cover,
            Bitmap originalSizeCover,
            DownloadManager downloadManager,
            ISubtaskInfo info,
            AbstractSelectionResult selectionResult,
            IBusinessFeature brandingFeature,
            IUserSettings userSettings,
            IOptions options,
            WatermarkService watermarkService,
            ApplicationSettings applicationSettings,
            IAnalytics analytics)
        {
            _downloadManager = downloadManager;
            _info = info;
            _selectionResult = selectionResult;
            _brandingFeature = brandingFeature;
            _userSettings = userSettings;
            _options = options;
            _watermarkService = watermarkService;
            _applicationSettings = applicationSettings;
            _analytics = analytics;

            // The visitor chooses and builds the task type that fits the video info, so the cast
            // below is how this view model checks that it received a playlist.
            var taskCreatorVisitor = new TaskCreatorVisitor(info, selectionResult, _brandingFeature, _watermarkService, applicationSettings, analytics, downloadManager);
            selectionResult.AbstractVideoInfo.Visit(taskCreatorVisitor);
            var task = taskCreatorVisitor.Task;
            _task = task as PlaylistTask;
            if (_task == null)
            {
                throw new FactoryException("Expected task type: " + typeof(PlaylistTask) + " but was: " + task.GetType());
            }
            // The per-playlist parallel download limit comes from user settings, and it is applied
            // before any start command can run.
            _task.MaxDownloads = _userSettings.MaxDownloadsInPlaylist;
            SubscribeToTaskEvents(_task);

            IsAdult = _task.Info.IsAdult;
            URL = _task.Info.Url;
            // An adult item gets the Forbidden cover only when the user hides adult thumbnails. In
            // every other case it gets AdultOriginal, and the site icon below is hidden under
            // exactly the same condition.
            CoverType = (_userSettings.HideAdultThumbs && IsAdult) ? CoverType.Forbidden : CoverType.AdultOriginal;
            IsSiteIconShowed = !IsAdult || !_userSettings.HideAdultThumbs;
            Duration = _task.Info.Duration;
            OutputType = _task.Info.OutputType;
            Size = _task.Size;
            SiteID = _task.Info.SiteID;
            Cover = cover;
            OriginalSizeCover = originalSizeCover;

            ChoosenItems = new ObservableCollection<PlaylistItemViewModel>();
            Items = new ObservableCollection<PlaylistItemViewModel>();
            // Each item shares this playlist's remove commands, so removal from an item row goes
            // through RemoveItem and RemoveSelectedItems here. The task and the item list are kept
            // in step by those methods.
            _task.ForEach(subtask =>
                              {
                                  var item = new PlaylistItemViewModel(subtask)
                                                 {
                                                     RemoveCommand = RemoveItemCommand,
                                                     RemoveAllCommand = RemoveAllItemsCommand,
                                                     RemoveSelectedCommand = RemoveSelectedItemsCommand
                                                 };
                                  _items.Add(item);
                                  SubscribeToItemEvents(item);
                              });
            // Raises a synthetic Reset that fills the counters, size, duration and progress. If
            // the task has no subtasks, it also runs RemoveCommand on this view model during
            // construction.
            SubscribeToItemCollectionEvents();

            // These are set after the items exist. The State setter raises notifications and may
            // reach the parent view, so they come last.
            CurrentAction = _task.CurrentAction;
            State = _task.State;
            Title = Task.Info.Title;
        }

        /// <summary>
        /// Attaches the collection handler. With sendEvent true, it immediately replays a Reset so
        /// the statistics match the current items.
        /// </summary>
        private void SubscribeToItemCollectionEvents(bool sendEvent = true)
        {
            _items.CollectionChanged += TasksCollectionChanged;
            if (sendEvent)
            {
                TasksCollectionChanged(_items, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            }
        }

        private void UnsubscribeFromItemCollectionEvents()
        {
            _items.CollectionChanged -= TasksCollectionChanged;
        }

        public ICommand RemoveSelectedTaskCommand
        {
            get { return _removeSelectedTaskCommand ?? (_removeSelectedTaskCommand = new DelegateCommand(RemoveSelectedTaskExecute)); }
        }

        private void RemoveSelectedTaskExecute()
        {
            RemoveSelectedItems();
        }

        private void SubscribeToTaskEvents(ITask task)
        {
            task.StateChanged += TaskStateChanged;
            task.QueueItemCompleted += TaskQueueItemCompleted;
            task.Completed += TaskCompleted;
            task.ProgressChanged += TaskProgressChanged;
            task.SizeChanged += TaskSizeChanged;
        }

        private void TaskQueueItemCompleted(object sender, EventArgs e)
        {
            OnQueueItemCompleted(this, e);
        }

        private void TaskSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size = e.Size;
        }

        private void TaskProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            UpdateProgressAndSpeed();
        }

        private void TaskCompleted(object sender, CompletedEventArgs e)
        {
            State = State.Finished;
            if (_task.Info.IsAdult && _userSettings.MakeAdultVideoHidden)
            {
                Task.MakeFilesHidden();
            }
        }

        private void TaskStateChanged(object sender, StateChangedEventArgs e)
        {
            State = e.State;
        }

        private void TasksCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add, Remove and Reset recompute statistics, so Move and Replace do not change
            // the counts or trigger removal.
            if (AddOrRemoveActions(e.Action))
            {
                UpdateUiStats();
                RemoveThisViewModelIfEmpty();
            }
        }

        private bool AddOrRemoveActions(System.Collections.Specialized.NotifyCollectionChangedAction action)
        {
            return action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
                    action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove ||
                    action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset;
        }

        /// <summary>
        /// Removes the whole playlist entry from its owner once the last track is gone, for example
        /// after RemoveAllItems or the last RemoveItem.
        /// </summary>
        private void RemoveThisViewModelIfEmpty()
        {
            if (_items.Count == 0)
            {
                RemoveCommand.Execute(this);
            }
        }

        /// <summary>
        /// Track counts come from the task, but TracksTotalNum and Duration come from the item
        /// list. Callers must remove a subtask from the task before removing its item, so that both
        /// sources agree when this runs.
        /// </summary>
        private void UpdateUiStats()
        {
            TracksTotalNum = _items.Count;
            TracksCompletedNum = _task.GetCompletedTasksCount();
            ErrorTracksNum = _task.GetFailedTasksCount();
            Size = Task.Size;
            // Adds up the item durations starting from zero. For items of 3 and 4 minutes, the
            // playlist Duration becomes 7 minutes.
            Duration = _items.Aggregate(TimeSpan.Zero, (duration, task) => duration + task.Duration);
            UpdateProgressAndSpeed();
        }

        public PlaylistItemViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // Setting the same item again does nothing. Clearing the selection to null updates
                // the property but sends no mediator message.
                if (value == _selectedItem) return;

                if (value != null)
                {
                    Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.SelectedChildChanged, value);
                }

                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public ICommand TaskMoveDownCommand
        {
            get { return _taskMoveDownCommand ?? (_taskMoveDownCommand = new DelegateCommand(TaskMoveDown, TaskMoveDownCanExecute)); }
        }

        public ICommand TaskMoveUpCommand
        {
            get { return _taskMoveUpCommand ?? (_taskMoveUpCommand = new DelegateCommand(TaskMoveUp, TaskMoveUpCanExecute)); }
        }

        public ICommand TaskMoveBottomCommand
        {
            get { return _taskMoveBottomCommand ?? (_taskMoveBottomCommand = new DelegateCommand(TaskMoveBottom, TaskMoveBottomCanExecute)); }
        }

        public ICommand TaskMoveTopCommand
        {
            get { return _taskMoveTopCommand ?? (_taskMoveTopCommand = new DelegateCommand(TaskMoveTop, TaskMoveTopCanExecute)); }
        }

        public ICommand RemoveSelectedItemsCommand
        {
            get { return _removeSelectedItemsCommand ?? (_removeSelectedItemsCommand = new DelegateCommand(RemoveSelectedItems)); }
        }

        public ICommand RemoveAllItemsCommand
        {
            get { return _removeAllItemsCommand ?? (_removeAllItemsCommand = new DelegateCommand(RemoveAllItems)); }
        }

        private void RemoveAllItems()
        {
            // stop the task
            Task.Stop();
            _items.Clear();
        }

        private void RemoveSelectedItems()
        {
	        // Collection events are detached while removing, so one removal does not recompute
	        // statistics, or remove this view model, while the loop is still running.
	        UnsubscribeFromItemCollectionEvents();

            // The loop runs over a snapshot, so changes to ChoosenItems during removal cannot
            // affect the iteration.
            var itemsCopy = ChoosenItems.ToList();
            foreach (var choosenItem in itemsCopy)
            {
                UnsubscribeFromItemEvents(choosenItem);
                // The subtask leaves the task before its item leaves Items, keeping task counts
                // and the item list in step.
                Task.Remove(choosenItem.Subtask);
                _items.Remove(choosenItem);
            }
            itemsCopy.Clear();

			// Re-attaching sends a single Reset, so statistics are recomputed once and the
			// playlist is removed if nothing is left.
			SubscribeToItemCollectionEvents();
        }

        public ICommand RetryCommand
        {
            get { return _retryCommand ?? (_retryCommand = new DelegateCommand(Restart)); }
        }

        public ICommand RemoveItemCommand
        {
            get
            {
                // The command can run only for a non-null item, so RemoveItem never receives null
                // through it.
                return _removeItemCommand ?? (_removeItemCommand = new DelegateCommand<PlaylistItemViewModel>(RemoveItem, item => item != null));
            }
        }

        private void RemoveItem(PlaylistItemViewModel item)
        {
            // Unsubscribes first so the removed subtask no longer updates this view model. It then
            // removes the subtask from the task before removing the item, because removing the
            // item triggers the statistics update.
            UnsubscribeFromItemEvents(item);
            Task.Remove(item.Subtask);
            _items.Remove(item);
        }

        public ICommand TestCommand
        {
            get { return _testCommand ?? (_testCommand = new DelegateCommand(Test)); }
        }

        private void Test()
        {
            // Copies the task's current estimate into EstimatedTime. This raises a change
            // notification only if the value differs.
            EstimatedTime = _task.EstimatedTime;
        }

        public ICommand PauseCommand
        {
            get { return _pauseCommand ?? (_pauseCommand = new DelegateCommand(Pause)); }
        }

        public ICommand ResumeCommand
        {
            get { return _resumeCommand ?? (_resumeCommand = new DelegateCommand(Resume)); }
        }

        public ICommand PrepareToDragDropCommand
        {
            get { return _prepareToDragDropCommand ?? (_prepareToDragDropCommand = new DelegateCommand(PrepareToDragDrop)); }
        }

        public ICommand OpenFolderCommand
        {
            get { return _openFolderCommand ?? (_openFolderCommand = new DelegateCommand(OpenFolderExecute)); }
        }

        /// <summary>
        /// Any exception from checking or opening the folder is caught and ignored, so the command
        /// never fails toward the UI.
        /// </summary>
        private void OpenFolderExecute()
        {
            string outputName = Task.Info.OutputName;
            try
            {
                OpenFolder(outputName);
            }
            catch (Exception)
            {
            }
        }

        private void OpenFolder(string outputName)
        {
            // Explorer is opened only when OutputName names an existing directory. A missing path
            // or a file path does nothing. The quotes keep a path with spaces as one argument.
            if (Directory.Exists(outputName))
            {
                Process.Start("explorer.exe", "\"" + outputName + "\"");
            }
        }

        /// <summary>
        /// Starting the playlist means starting and queuing each item in list order.
        /// </summary>
        public override void StartAndQueue()
        {
            foreach (var item in _items)
            {
                item.StartAndQueue();
            }
        }

        public override TaskAction CurrentAction
        {
            get { return _currentAction; }
            set {

                if (value == _currentAction) return;

                // IsDownloading and IsSpeedVisible depend on the action, so their notifications
                // are raised along with CurrentAction.
                _currentAction = value;
                OnPropertyChanged("CurrentAction");
                OnPropertyChanged("IsDownloading");
                OnPropertyChanged("IsSpeedVisible");
            }
        }

        public override ITask Task
        {
            get { return _task; }
        }

        public override bool IsFailed
        {
            get { return State == State.Error; }
        }

        public override bool IsFinished
        {
            get { return State == State.Finished; }
        }

        public override bool IsWorking
        {
            get { return State == State.Working; }
        }

        public override bool IsPaused
        {
            get { return State == State.Paused; }
        }

        public override void Subscribe(ISubscriber viewModel)
        {
            viewModel.SubscribeToTaskViewModels(this);
        }

        public override void Start(object parameters)
        {
            // The parameters are ignored. The task continues with its own WorkingTasksCount on a
            // thread-pool thread, so the caller does not wait and does not see exceptions from the
            // call.
            ThreadPool.QueueUserWorkItem(_ => Task.Continue(Task.WorkingTasksCount));
        }

        public override void Stop()
        {
            // Stop, Pause, Resume, Wait and Restart are all queued on the thread pool in the same
            // way. They return at once, and the state change reaches the UI later through
            // StateChanged.
            ThreadPool.QueueUserWorkItem(_ => Task.Stop());
        }

        public override void Pause()
        {
            ThreadPool.QueueUserWorkItem(_ => Task.Pause());
        }

        public override void Resume()
        {
            ThreadPool.QueueUserWorkItem(_ => Task.Resume());
        }

        public override void Wait()
        {
            ThreadPool.QueueUserWorkItem(_ => Task.Wait());
        }

        /// <summary>
        /// Unlike the other task calls, this one runs synchronously because the caller needs the
        /// count that Task.Continue returns.
        /// </summary>
        public override int Continue(int count)
        {
            return Task.Continue(count);
        }

        public override void Restart()
        {
            ThreadPool.QueueUserWorkItem(_ => Task.Restart());
        }

        #region Move

        /// <summary>
        /// Moving and whether a move is allowed are both decided by DownloadManager from this view
        /// model's place in its queue. These commands re-query through UpdateCommands when State
        /// changes.
        /// </summary>
        private bool TaskMoveUpCanExecute()
        {
            return _downloadManager.MoveUpCanExecute(this);
        }

        public void TaskMoveUp()
        {
            _downloadManager.MoveUp(this);
        }

        private bool TaskMoveDownCanExecute()
        {
            return _downloadManager.MoveDownCanExecute(this);
        }

        public void TaskMoveDown()
        {
            _downloadManager.MoveDown(this);
        }

        private bool TaskMoveTopCanExecute()
        {
            return _downloadManager.MoveTopCanExecute(this);
        }

        public void TaskMoveTop()
        {
            _downloadManager.MoveTop(this);
        }

        private bool TaskMoveBottomCanExecute()
        {
            return _downloadManager.MoveBottomCanExecute(this);
        }

        public void TaskMoveBottom()
        {
            _downloadManager.MoveBottom(this);
        }

        #endregion

        /// <summary>
        /// Subtask events keep the completed count, failed count and current action up to date
        /// between collection changes. UnsubscribeFromItemEvents must detach the same three
        /// handlers.
        /// </summary>
        private void SubscribeToItemEvents(PlaylistItemViewModel item)
        {
            item.Subtask.StateChanged += ItemStateChanged;
            item.Subtask.Completed += ItemCompleted;
            item.Subtask.ActionChanged += ItemActionChanged;
        }

        private void UnsubscribeFromItemEvents(PlaylistItemViewModel item)
        {
            item.Subtask.StateChanged -= ItemStateChanged;
            item.Subtask.Completed -= ItemCompleted;
            item.Subtask.ActionChanged -= ItemActionChanged;
        }

        private void ItemCompleted(object sender, CompletedEventArgs e)
        {
            // Each finished track goes into history with its own info, but with the playlist's
            // original-size cover and playlist URL.
            History.Instance.Add(new HistoryItem(((ISubtask)sender).Info, OriginalSizeCover, URL));
            TracksCompletedNum = _task.GetCompletedTasksCount();
        }

        private void ItemStateChanged(object sender, StateChangedEventArgs e)
        {
            ErrorTracksNum = _task.GetFailedTasksCount();
        }

        private void ItemActionChanged(object sender, TaskActionEventArgs taskActionEventArgs)
        {
            // The displayed action is the task's combined action, not the action of the subtask
            // that raised the event.
            CurrentAction = _task.CurrentAction;
        }

        public override State State
        {
            // State and Status share one backing field, so setting either one raises notifications
            // under both names.
            get { return Status; }
            set { Status = value; }
        }

        public State Status
        {
            get { return _state; }
            set
            {
                // Null and unchanged values are ignored, so repeated StateChanged events with the
                // same state cause no notifications and no command re-query.
                if (value == null || value == _state) return;

                _state = value;
                if (_state == State.Error)
                {
                    // On entering Error, the task's error is copied into Error so the UI can show
                    // why the playlist failed.
                    Error = Task.Error;
                }

                // Without a parent there is no view to ask (nor, where WPF doesn't run, its types).
                if (Parent != null) UpdateCommands();

                // Every property derived from state is notified here, because their getters read
                // State and have no setters of their own to raise notifications.
                OnPropertyChanged("Status");
                OnPropertyChanged("State");
                OnPropertyChanged("IsFailed");
                OnPropertyChanged("IsFinished");
                OnPropertyChanged("IsWorking");
                OnPropertyChanged("IsPaused");
                OnPropertyChanged("IsWaiting");
                OnPropertyChanged("IsInitialized");
                OnPropertyChanged("IsDownloading");
                OnPropertyChanged("IsQueued");
                OnPropertyChanged("IsEstimatedTimeVisibility");
                OnPropertyChanged("IsNotInitializedAndNotWaiting");
                OnPropertyChanged("IsSpeedVisible");
            }
        }

        private void UpdateCommands()
        {
            if (Parent != null)
            {
                // Finds the view registered for the parent. Dispatcher.Invoke runs
                // InvalidateRequerySuggested on that view's thread and blocks the caller until it
                // finishes, so CanExecute for the move commands is re-evaluated.
                var view = ViewRegistry.Instance.GetView(Parent);
                if (view != null)
                {
                    view.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(CommandManager.InvalidateRequerySuggested));
                }
            }
        }

        public TimeSpan EstimatedTime
        {
            get
            {
                return _estimatedTime;
            }
            set
            {
                if (value == _estimatedTime) return;

                _estimatedTime = value;
                OnPropertyChanged("EstimatedTime");
            }
        }

        public bool IsPausable
        {
            get { return true; }
        }

        public override int SpeedLimit
        {
            set
            {
                // Stores the limit for speed display and applies it to every current item. Items
                // added later do not receive it from here.
                _speedLimit = value;
                foreach (var item in _items)
                {
                    item.SpeedLimit = value;
                }
            }
        }

        public bool IsSpeedVisible
        {
            // Speed is shown only while the action is Download and the state is neither
            // Initialized nor Waiting.
            get { return IsDownloading && IsNotInitializedAndNotWaiting; }
        }

        public override bool IsDownloading
        {
            get { return CurrentAction == TaskAction.Download; }
        }

        public override int WorkingTasksCount
        {
            get
            {
                return Task.WorkingTasksCount;
            }
        }

        public override IPersistentTask CreatePersistentTask(int queuePosition)
        {
            // The original-size cover is saved through SaveCover, and the result is passed with
            // all dependencies so the playlist can be rebuilt with the given queue position.
            return new PlaylistPersistentTask(_task, SaveCover(OriginalSizeCover), queuePosition, _info, _selectionResult, _brandingFeature, _userSettings, _options, _downloadManager, _watermarkService, _applicationSettings, _analytics);
        }

        public bool IsWaiting
        {
            get { return State == State.Waiting; }
        }

        public bool IsInitialized
        {
            get { return State == State.Initialized; }
        }

        public bool IsQueued
        {
            get { return State.IsQueued(); }
        }

        public bool IsNotInitializedAndNotWaiting
        {
            get { return !IsInitialized && !IsWaiting; }
        }

        public bool IsEstimatedTimeVisibility
        {
            get
            {
                // When the deceleration toggle is on, the estimate is shown only with the premium
                // pack active. In either case it is hidden while the playlist is queued.
                if (Toggling.Configuration.IsEnabled<Toggling.DecelerationConfigToggle>())
                {
                    return _options.PremiumPackActivated && !IsQueued;
                }
                return !IsQueued;
            }
        }

        public double Speed
        {
            get
            {
                return _speed;
            }
            set
            {
                if (value.Equals(_speed)) return;

                _speed = value;
                OnPropertyChanged("Speed");
            }
        }

        private void UpdateProgressAndSpeed()
        {
            // Progress is truncated, not rounded: 99.9 becomes 99. DownloadedSize divides
            // Processed by 1024, so 2048 becomes 2.0.
            Progress = (int)_task.Progress;
            DownloadedSize = _task.Processed / 1024.0;
            EstimatedTime = _task.EstimatedTime;
            SetSpeedForFrequency(_task.Speed);
        }

        protected double DownloadedSize
        {
            get
            {
                return _downloadedSize;
            }
            set
            {
                if (value.Equals(_downloadedSize)) return;

                _downloadedSize = value;
                OnPropertyChanged("DownloadedSize");
            }
        }

        private void SetSpeedForFrequency(double speed)
        {
            // With a frequency of 2, the first call publishes (0 % 2 is 0), then resets to 0 and
            // increments to 1. The second call skips and moves to 2. The third publishes again, so
            // speed updates on every other call.
            if (_currentSpeedUpdateRun % _frequencySpeedUpdate == 0)
            {
                SetSpeedWithConditions(speed);
                _currentSpeedUpdateRun = 0;
            }

            _currentSpeedUpdateRun++;
        }

        private void SetSpeedWithConditions(double speed)
        {
            // A speed slightly above the limit is shown as the limit. Otherwise the speed is
            // shown, with negative values shown as 0. With a limit of 100, 120 shows 100, 160
            // shows 160 and -5 shows 0.
            Speed = IsSpeedInDelta(speed) ? _speedLimit : (speed > 0) ? speed : 0;
        }

        public bool IsSpeedInDelta(double speed)
        {
            // Checks the open range from 110% to 150% of the limit, bounds excluded. With a limit
            // of 0 the range is empty, so the raw speed is always used.
            return speed > _speedLimit + _speedLimit*0.1 && speed < _speedLimit + _speedLimit*0.5;
        }

        public double Size
        {
            get
            {
                return _size;
            }
            set
            {
                if (value.Equals(_size)) return;

                _size = value;
                OnPropertyChanged("Size");
            }
        }

        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                if (_progress == value) return;

                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Another name for Progress. Reading or writing it uses the same value and raises only the
        /// Progress notification.
        /// </summary>
        public int TotalProgress
        {
            get { return Progress; }
            set { Progress = value; }
        }

        public int TracksCompletedNum
        {
            get { return _tracksCompletedNum; }
            set
            {
                if (value == _tracksCompletedNum) return;

                _tracksCompletedNum = value;
                // TracksProgressInfo is built from this count, so its notification is raised along
                // with TracksCompletedNum.
                OnPropertyChanged("TracksProgressInfo");
                OnPropertyChanged("TracksCompletedNum");
            }
        }

        /// <summary>
        /// Returns the action chosen in the subtask info, not a flag.
        /// </summary>
        public TaskAction IsDownloadAudioOnly { get { return _info.SelectedAction; } }

        public Bitmap VideoAudioIcon
        {
            get
            {
                // Shows the audio icon only for DownloadAudio. Every other selected action shows
                // the video icon.
                return _info.SelectedAction != TaskAction.DownloadAudio ? Resources.video : Resources.audio;
            }
        }

        public int TracksTotalNum
        {
            get { return _tracksTotalNum; }
            set
            {
                if (value == _tracksTotalNum) return;

                _tracksTotalNum = value;
                // TracksProgressInfo also depends on the total, so it is notified here as well.
                OnPropertyChanged("TracksProgressInfo");
                OnPropertyChanged("TracksTotalNum");
            }
        }

        public int ErrorTracksNum
        {
            get { return _errorTracksNum; }
            set
            {
                if (value == _errorTracksNum) return;

                _errorTracksNum = value;
                OnPropertyChanged("ErrorTracksNum");
                // IsAnyTracksWithError is true whenever the error count is non-zero, so it is
                // notified with each change of the count.
                OnPropertyChanged("IsAnyTracksWithError");
            }
        }

        public OutputType OutputType
        {
            get
            {
                return _outputType;
            }
            set
            {
                if (value == _outputType) return;

                _outputType = value;
                OnPropertyChanged("OutputType");
            }
        }

        public bool IsAnyTracksWithError
        {
            get
            {
                return ErrorTracksNum != 0;
            }
        }

        public string TracksProgressInfo
        {
            get
            {
                // The text is completed count, DorteTra.Of, total count, separated by spaces, e.g.
                // "3 … 10".
                return TracksCompletedNum + " " + DorteTra.Of + " " + TracksTotalNum;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (value == _isExpanded)
                    return;

                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        private void PrepareToDragDrop()
		{
			// Collapses the playlist row before a drag starts. Setting it when already collapsed
			// raises no notification.
			IsExpanded = false;
		}
    }
}
