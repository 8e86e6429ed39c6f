/*
 * Holds what every task shares: state, current action, size and progress figures, and the events
 * that report them. The State, CurrentAction and Size setters raise their events only when the
 * value really changes, and they raise them on the calling thread, often while a subclass holds
 * SyncRoot. The constructor takes a saved task's action and temporary files from its persistent
 * parameters, or from NotPersistent when there are none. Subclasses supply the control methods and
 * raise events through the protected On... helpers, since C# lets an event be raised only inside
 * the class that declares it.
 */
using System;
using System.Collections.Generic;
using DownloaderCommon;
using DownloaderCommon.CustomEventArgs;
using FMDownloaderSDK;
using VideoDownloader.Model.CustomEventArgs;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Models;

namespace VideoDownloader.Model.Tasks
{
    /// <summary>
    /// What every task keeps: its state and action, which it tells on change, its figures and its
    /// events. A saved task starts at the action and with the temporary files it was saved with.
    /// </summary>
    public abstract class ATask : ISubtask
    {
        /// <summary>
        /// The one lock for the subclasses' state changes; PlaylistTask also guards its video list
        /// with it.
        /// </summary>
        protected readonly object SyncRoot = new object();
        private State _state = State.Initialized;
        private TaskAction _currentAction;
        private double _size;

        protected ATask(ISubtaskInfo info, AbstractSelectionResult selectionResult)
        {
            var persistent = selectionResult.PersistentParameters ?? PersistentParameters.NotPersistent;
            Info = info;
            VideoQualityInfoMap = selectionResult.VideoQualityInfoMap ?? new Dictionary<SingleVideoInfo, QualityInfo>();
            _currentAction = persistent.Action;
            // A copy, so a subclass that adds a temporary path changes neither the saved
            // parameters' list nor the shared NotPersistent one.
            TempPathes = new List<string>(persistent.TempPathes);
        }

        public ISubtaskInfo Info { get; }

        public State State
        {
            get { return _state; }
            protected set
            {
                // Setting the state it already has raises nothing, so repeated sets give one
                // StateChanged.
                if (value == _state) return;
                _state = value;
                StateChanged?.Invoke(this, new StateChangedEventArgs(value));
            }
        }

        public TaskAction CurrentAction
        {
            get { return _currentAction; }
            set
            {
                if (value == _currentAction) return;
                _currentAction = value;
                ActionChanged?.Invoke(this, new TaskActionEventArgs(value));
            }
        }

        public TaskError Error { get; protected set; }

        public double Size
        {
            get { return _size; }
            protected set
            {
                if (value.Equals(_size)) return;
                _size = value;
                SizeChanged?.Invoke(this, new SizeChangedEventArgs(value));
            }
        }

        public virtual long Processed { get; protected set; }
        public virtual double Progress { get; protected set; }
        public virtual double Speed { get; protected set; }

        /// <summary>
        /// TimeSpan.MaxValue while it can't be told.
        /// </summary>
        public virtual TimeSpan EstimatedTime { get; protected set; } = TimeSpan.MaxValue;

        /// <summary>
        /// -1, like any value of 0 or less, means no limit to VideoTask's ChunkSize and Throttle.
        /// </summary>
        public virtual int SpeedLimit { get; set; } = -1;
        public virtual List<string> TempPathes { get; }
        public Dictionary<SingleVideoInfo, QualityInfo> VideoQualityInfoMap { get; }

        public abstract int WorkingTasksCount { get; }
        public abstract int Continue(int count);
        public abstract void Wait();
        public abstract void Pause();
        public abstract void Resume();
        public abstract void Stop();
        public abstract void Restart();
        public abstract void Remove(ISubtask subtask);
        public abstract void MakeFilesHidden();

        public event EventHandler<StateChangedEventArgs> StateChanged;
        public event EventHandler<CompletedEventArgs> Completed;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<SizeChangedEventArgs> SizeChanged;
        public event EventHandler<TaskActionEventArgs> ActionChanged;

        /// <summary>
        /// The task gave its place in the download queue back, or wants one again.
        /// </summary>
        public event EventHandler QueueItemCompleted;

        protected void OnProgressChanged()
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(Progress));
        }

        protected void OnCompleted(object result)
        {
            Completed?.Invoke(this, new CompletedEventArgs(result));
        }

        protected void OnQueueItemCompleted()
        {
            QueueItemCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
