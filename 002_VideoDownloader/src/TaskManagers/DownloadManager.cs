/*
 * Keeps the ordered queue of task view models on top of QueueN and adds two limits kept in user
 * settings: a per-task speed limit and a cap on concurrent downloads. Add routes each task by
 * kind. Parsing tasks go to the end and start. Non-playlist tasks whose action is not Download go
 * to the front and start. Download tasks get the speed limit and are placed by an explicit
 * position or by whether a slot is free. A TaskCollection mirrors the model tasks of the
 * non-parsing entries and answers the bulk pause, resume, speed and status calls. Queue changes
 * from other threads run through the dispatcher passed to InitializeDispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using DownloaderCommon;
using DownloaderCommon.Actions;
using RalsaBex;
using NLog;
using Toggling;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.TaskManagers;
using VideoDownloader.Model.TaskManagers.ActionQueues;
using VideoDownloader.Model.Tasks;
using VideoDownloader.ViewModels;
using VideoDownloader.Services;
using VideoDownloader.Settings;
using TaskCollection = VideoDownloader.Model.TaskManagers.TaskCollection<VideoDownloader.Model.Tasks.ITask>;

namespace VideoDownloader.TaskManagers
{
	public class DownloadManager : QueueN<ITaskViewModel>
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		private readonly IUserSettings _userSettings;
		private readonly RalsaBex.IOptions _options;

		#region "Speed and downloads count limits"
		/// <summary>
		/// Both free toggles give 0 (no limit). Otherwise the deceleration toggle gives 200, and
		/// with no toggle the value is 1024*4 = 4096. The constructor uses this when the saved
		/// speed is not in GetSpeedList.
		/// </summary>
		public static int DefaultSpeed
		{
			get { return (Configuration.IsEnabled<FreeFvdConfigToggle>() || Configuration.IsEnabled<FreeFvdForWebDownloaderConfigToggle>()) ? 0 : (Configuration.IsEnabled<DecelerationConfigToggle>() ? 200 : 1024*4); }
		}

		public const int MinimalMaxDownloads = 1;
		public const int MinimalMaxDownloadsInPlaylist = 1;
		/// <summary>
		/// 0 is the value IsMaxDownloadsLimited treats as no limit.
		/// </summary>
		public const int PremiumMaxDownloads = 0;
		public const int PremiumMaxDownloadsInPlaylist = 5;
		/// <summary>
		/// 0 means unlimited here; tasks receive -1 instead, through ConvertSpeed.
		/// </summary>
		private int _maxSpeed;
		/// <summary>
		/// Holds only the model tasks of TaskViewModel and PlaylistViewModel entries; parsing tasks
		/// are never added.
		/// </summary>
		private TaskCollection _collection;
		#endregion

		#region "Private methods"

		private void InsertParsingTask(ParsingViewModel task)
		{
			Insert(Tasks.Count, task);
		}

		/// <summary>
		/// An explicit position from 0 to Tasks.Count wins. Without a download limit, the task goes
		/// to the front. With a limit and a free slot, it goes right after the last downloading
		/// task, so with downloads at 0 and 1 it lands at 2. With no free slot, it goes to the end.
		/// </summary>
		private void InsertDownloadingTask(ITaskViewModel task, bool canStartNow, int queuePosition = -1)
		{
			if (queuePosition > -1 && queuePosition <= Tasks.Count)
				Insert(queuePosition, task);
			else if (!IsMaxDownloadsLimited())
				Insert(0, task);
			else if (canStartNow)
				Insert(Tasks.Count == 0 ? 0 : LastDownloadingTaskIndex() + 1, task);
			else 
				Insert(Tasks.Count, task);
		}

		/// <summary>
		/// Add calls this without a position, so converting tasks it adds always go to index 0.
		/// </summary>
		private void InsertConvertingTask(ITaskViewModel task, int queuePosition = -1)
		{
			if (queuePosition > -1 && queuePosition <= Tasks.Count)
				Insert(queuePosition, task);
			else 
				Insert(0, task);
		}

		/// <summary>
		/// Returns 0 when nothing is downloading. InsertDownloadingTask then inserts at 1, the same
		/// as when the download at index 0 is the last one.
		/// </summary>
		private int LastDownloadingTaskIndex()
		{
			ITaskViewModel lastDownloadingTask = GetDownloadingTasks().DefaultIfEmpty().LastOrDefault();
			int lastDownloadingTaskIndex = 0;
			if (lastDownloadingTask != null)
			{
				lastDownloadingTaskIndex = Tasks.IndexOf(lastDownloadingTask);
			}
			return lastDownloadingTaskIndex;
		}

		/// <summary>
		/// A paused download still counts, so it keeps its slot against MaxDownloads.
		/// </summary>
		private static bool IsTaskDownloading(ITaskViewModel task)
		{
			return task.IsDownloading && (task.IsWorking || task.IsPaused);
		}

		private int ActiveDownloadsCount()
		{
			return GetDownloadingTasks().Count();
		}

		/// <summary>
		/// For example, with MaxDownloads 2 and two working or paused downloads, this is false and
		/// a new download waits.
		/// </summary>
		private bool CanStartDownload()
		{
			return !IsMaxDownloadsLimited() || ActiveDownloadsCount() < MaxDownloads;
		}

		/// <summary>
		/// Turns the class's 0-for-unlimited into the -1 that tasks are given;
		/// FromNegativeOneToZero maps a -1 from settings back to 0.
		/// </summary>
		private static int ConvertSpeed(int value)
		{
			return value == 0 ? -1 : value;
		}

		private static int FromNegativeOneToZero(int value)
		{
			return value == -1 ? 0 : value;
		}

		#endregion

		#region "Ctor"

		/// <summary>
		/// The saved speed must match an entry of GetSpeedList. A saved 500 is not listed, so
		/// _maxSpeed becomes DefaultSpeed, and that value is not written back to settings here.
		/// </summary>
		public DownloadManager(IUserSettings userSettings, RalsaBex.IOptions options)
			: base(
				new QueueSettings(TaskAction.Download, State.QueueWaitingStates, State.QueueWorkingStates, QueueSettings.MoveRemoveActions),
				FromNegativeOneToZero(userSettings.MaxDownloads))
		{
			_userSettings = userSettings;
			_options = options;
			_collection = new TaskCollection();

			_maxSpeed = FromNegativeOneToZero(userSettings.MaxDownloadSpeed);
			string startSpeed = (_maxSpeed == 0) ? DynamicSpeedLimitList.SpeedUnlimitedString : _maxSpeed.ToString();			
			if (!GetSpeedList().Contains(startSpeed)) _maxSpeed = DefaultSpeed;

			//fire events
			OnSpeedCollectionChanged();
			OnDownloadsCountCollectionChanged();
		}
		#endregion

		#region "Core methods"

		/// <summary>
		/// Parsing tasks are only taken off the list and are not stopped. Other task kinds are
		/// stopped and removed from both _collection and the list. Failures are logged, not
		/// rethrown.
		/// </summary>
		public void Remove(ITaskViewModel task)
		{
			if (task == null)
				return;
			try {
				_logger.Info("Start to remove task.");
				if (task is ParsingViewModel)
					base.Remove(task);
				else if (task is TaskViewModel || task is PlaylistViewModel)
				{
					task.Stop();
					_collection.Remove(task.Task);
					base.Remove(task);
				}
			} catch (Exception ex) {
				_logger.Warn("Failed to remove task: " + ex);
			}
		}
		public void Add(ITaskViewModel task)
		{
			Add(task, -1);
		}

		/// <summary>
		/// canStartNow is computed before insertion, so the new task does not count itself. A task
		/// that can start is continued with the current limit. A non-playlist task that cannot
		/// start is started in queued mode, while a playlist is only inserted.
		/// </summary>
		public void Add(ITaskViewModel task, int queuePosition = -1)
		{
			if (task == null)
				return;
			try {
				if (task is ParsingViewModel)
				{
					InsertParsingTask(task as ParsingViewModel);
					task.Start();
				}
				else if (task is TaskViewModel || task is PlaylistViewModel)
				{
					_collection.Add(task.Task);
					if (task.CurrentAction != TaskAction.Download && (task as PlaylistViewModel) == null)
					{
						InsertConvertingTask(task);
						task.Start();
					}
					else
					{
						task.SpeedLimit = ConvertSpeed(MaxSpeed);
						var canStartNow = CanStartDownload();
						SubscribeToQueueItem(task);
						InsertDownloadingTask(task, canStartNow, queuePosition);
						if (canStartNow)
							task.Continue(MaxDownloads);
					   else if ((task as PlaylistViewModel) == null)
							task.StartAndQueue();
					}
				}
			} catch (Exception ex) {
				_logger.Warn("Failed to add task: " + ex);
			}
		}

		public void RemoveAll()
		{
			// Parsing tasks are only stopped, because they are not in _collection.
			foreach (ITaskViewModel t in Tasks)
			{
				if(t is ParsingViewModel)
				t.Stop();
			}
			_collection.RemoveAll();
			Clear();
			_logger.Info("All tasks removed");
		}

		/// <summary>
		/// Unfinished download and playlist tasks are paused rather than stopped before Destroy
		/// runs; other kinds are stopped.
		/// </summary>
		public void RemoveActiveTasksAndFiles()
		{
			_logger.Info("Stopping active tasks and removing uncompleted files");			
			foreach (ITaskViewModel task in Tasks)
				if (!task.IsFinished)
				{
					if (task is TaskViewModel)
						(task as TaskViewModel).Pause();
					else if (task is PlaylistViewModel)
						(task as PlaylistViewModel).Pause();
					else
						task.Stop();
				}	

			Destroy();
			_collection.RemoveAll();
			_logger.Info("All tasks removed");
		}

		/// <summary>
		/// Runs on a thread-pool thread, so the call returns before the tasks are paused; ResumeAll
		/// works the same way.
		/// </summary>
		public void PauseAll()
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
			    _collection.PauseAll();
			});
		}

		public void ResumeAll()
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
			    _collection.ResumeAll();
			});
		}
		#region "Move"
		/// <summary>
		/// Reordering is offered only with a download limit on and only for download tasks. MoveTop
		/// and MoveBottom reuse the up and down checks, so they need the task not already first or
		/// last.
		/// </summary>
		public bool MoveUpCanExecute(ITaskViewModel task)
		{
			return IsMaxDownloadsLimited() && task.IsDownloading && Tasks.IndexOf(task) > 0;
		}

		public void MoveUp(ITaskViewModel task)
		{
			Move(MoveUpCanExecute, task, (int oldPosition) => oldPosition - 1);
		}

		public bool MoveDownCanExecute(ITaskViewModel task)
		{
			return IsMaxDownloadsLimited() && task.IsDownloading && Tasks.IndexOf(task) < Tasks.Count - 1;
		}

		public void MoveDown(ITaskViewModel task)
		{
			Move(MoveDownCanExecute, task, (int oldPosition) => oldPosition + 1);
		}

		public bool MoveTopCanExecute(ITaskViewModel task)
		{
			return MoveUpCanExecute(task);
		}

		public void MoveTop(ITaskViewModel task)
		{
			Move(MoveTopCanExecute, task, (int oldPosition) => 0);
		}

		public bool MoveBottomCanExecute(ITaskViewModel task)
		{
			return MoveDownCanExecute(task);
		}

		public void MoveBottom(ITaskViewModel task)
		{
			Move(MoveBottomCanExecute, task, (int oldPosition) => Tasks.Count - 1);
		}

		/// <summary>
		/// The check runs again here, so calling MoveUp on a task that cannot move does nothing.
		/// </summary>
		private void Move(Func<ITaskViewModel, bool> canExecute, ITaskViewModel task, Func<int, int> getNewIndex)
		{
			if (!canExecute(task))
				return;

			int oldIndex = Tasks.IndexOf(task);
			int newIndex = getNewIndex(oldIndex);
			base.Move(oldIndex, newIndex);
		}

		#endregion

		public int GetQueuePosition(ITaskViewModel task)
		{
			// The position is the index in the whole list, as Add takes it. Returns -1 if the task
			// is absent.
			return Tasks.IndexOf(task);
		}

		public int IndexOf(ITaskViewModel task)
		{
			return Tasks.IndexOf(task);
		}

		/// <summary>
		/// True only when the deceleration toggle is on, the premium pack is not active and
		/// Conversions has tasks.
		/// </summary>
		public override bool NeedToSuspendExecution
		{
			get { return Configuration.IsEnabled<DecelerationConfigToggle>()
                    && !_options.PremiumPackActivated && Conversions.HasAnyTasks; }
		}
		#endregion

		#region "Speed and downloads count events"

		public event DynamicSpeedLimitList.CollectionChangedEventHandler SpeedCollectionChanged;
		public event DynamicSpeedLimitList.CollectionChangedEventHandler DownloadsCountCollectionChanged;

		#region "Properties"

		public int MaxDownloads
		{
			get { return MaxWorkingTasks; }
			// An unchanged value does nothing. Otherwise the base limit is set, saved to settings,
			// the queue is re-evaluated and listeners are told.
			set
			{
				if (value != MaxWorkingTasks)
				{
					MaxWorkingTasks = value;

					_userSettings.MaxDownloads = MaxWorkingTasks;
					InvokedUpdateQueue();
					OnDownloadsCountCollectionChanged();
				}
			}
		}

		public string MaxDownloadsString
		{
			get { return DynamicSpeedLimitList.IntToStringDownloadsLimitsConverter(MaxDownloads); }
			set { MaxDownloads = DynamicSpeedLimitList.StringToIntDownloadsLimitsConverter(value); }
		}

		public int MaxSpeed
		{
			get { return _maxSpeed; }
			// Pushes the new limit to every task in _collection, sending -1 when the value is 0.
			set
			{
				if (value != _maxSpeed)
				{
					_maxSpeed = value;

					_userSettings.MaxDownloadSpeed = _maxSpeed;
					_collection.SetSpeedLimit(ConvertSpeed(_maxSpeed));
					OnSpeedCollectionChanged();
				}
			}
		}

		public string MaxSpeedString
		{
			get { return DynamicSpeedLimitList.IntToStringSpeedLimitsConverter(MaxSpeed); }
			set { MaxSpeed = DynamicSpeedLimitList.StringToIntSpeedLimitsConverter(value); }
		}

		public bool IsNewUser { get; set; }

		#endregion

		#region "Methods"

		public ObservableCollection<string> GetDownloadsCountList()
		{
			return new ObservableCollection<string>
			{
				DynamicSpeedLimitList.DownloadsUnlimitedString,
				string.Empty,
				"5",
				"4",
				"3",
				"2",
				"1"
			};
		}

		public ObservableCollection<string> GetSpeedList()
		{
			return new ObservableCollection<string>
			{
				DynamicSpeedLimitList.SpeedUnlimitedString,
				string.Empty,
				"8192",
				"6144",
				"4096",
				"2048",
				"1024",
				"700",
				"400",
				"200"
			};
		}
		
        /// <summary>
        /// currentSpeed is ignored; the result is the same fixed list.
        /// </summary>
        public ObservableCollection<string> GetSpeedList(string currentSpeed)
		{
		    return GetSpeedList();
		}
		public bool IsMaxSpeedLimited()
		{
			return MaxSpeed > 0;
		}

		public bool IsMaxDownloadsLimited()
		{
			return MaxDownloads > 0;
		}

		public IEnumerable<ITaskViewModel> GetDownloadingTasks()
		{
			return GetNotParsingTasks().Where(IsTaskDownloading);
		}

		public IEnumerable<ITaskViewModel> GetNotParsingTasks()
		{
			return Tasks.Where(task => task is TaskViewModel || task is PlaylistViewModel);
		}

		public IEnumerable<ITaskViewModel> GetActiveTasks()
		{
            // A parsing task counts as active until it fails; other tasks count until they finish
            // or fail.
            return Tasks.Where(task => task is ParsingViewModel ? !task.IsFailed : !task.IsFinished && !task.IsFailed);
		}

		public bool IsAllTasksPaused()
		{
			return _collection.IsAllPaused();
		}
		public bool IsAllTasksFailed()
		{
			return _collection.IsAllFailed();
		}

		public bool IsAllTasksCompleted()
		{
			return _collection.IsAllCompleted();
		}
		public bool IsAnyTaskWorking()
		{
			return _collection.IsAnyTaskWorking();
		}
		public bool IsEmpty()
		{
			return Tasks.Count == 0;
		}
		public bool IsAnyTaskPaused()
		{
			return _collection.IsAnyTaskPaused();
		}
		public double GetTotalProgress()
		{
			return _collection.GetTotalProgress();
		}
		public void HideAdultThumbs()
		{
			// Applies the current setting both ways, so turning hiding off restores the ordinary
			// cover and the site icon.
			foreach (ITaskViewModel task in Tasks.Where(task => task.IsAdult))
			{
				task.CoverType = _userSettings.HideAdultThumbs ? CoverType.Private : CoverType.Ordinary;
				task.IsSiteIconShowed = !_userSettings.HideAdultThumbs;
			}
		}
		#endregion

		private void OnSpeedCollectionChanged()
		{
			// Copying the handler first means a subscriber leaving between the null check and the
			// call cannot cause a null invocation.
			var handler = SpeedCollectionChanged;
			if (handler != null) handler();
		}

		private void OnDownloadsCountCollectionChanged()
		{
			var handler = DownloadsCountCollectionChanged;
			if (handler != null) handler();
		}

		#endregion

		#region "Dispatcher"

		/// <summary>
		/// Does nothing before InitializeDispatcher. On the dispatcher's own thread the change runs
		/// at once; from any other thread it is queued asynchronously with the MaxWorkingTasks
		/// value read at call time.
		/// </summary>
		protected override void InvokeViaDispatcher(Func<int, int> changeQueue)
		{
			if (CurrentDispatcher == null)
				return;

			if (CurrentDispatcher == Dispatcher.FromThread(Thread.CurrentThread))
				changeQueue(MaxWorkingTasks);
			else
				CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, changeQueue, MaxWorkingTasks);
		}

		private Dispatcher CurrentDispatcher { get; set; }

		public void InitializeDispatcher(Dispatcher dispatcher)
		{
			CurrentDispatcher = dispatcher;
		}
		#endregion
	}
}
