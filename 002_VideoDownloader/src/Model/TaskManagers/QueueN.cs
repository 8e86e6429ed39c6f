using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DownloaderCommon.Actions;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Model.TaskManagers.ActionQueues;

namespace VideoDownloader.Model.TaskManagers
{
    /// <summary>
    /// The items of a queue that are at some other action than the queue's own.
    /// </summary>
    public class ActionQueue<T>
    {
        private readonly Func<IEnumerable<T>> _items;

        public ActionQueue(Func<IEnumerable<T>> items)
        {
            _items = items;
        }

        public bool HasAnyTasks => _items().Any();
    }

    /// <summary>
    /// An ordered list of items of which at most MaxWorkingTasks (0: any number) hold a place at
    /// the queue's action at once; an item that takes no places (a parsing) holds none. When an item gives its place back, the waiting items get the
    /// free places in list order.
    /// </summary>
    public abstract class QueueN<T> : IHierarchicalQueueN
        where T : class, IQueueItem, IQueueItemCompleted, IStatefulProcess, IMultipleActions
    {
        private readonly QueueSettings _settings;

        protected QueueN(QueueSettings settings, int maxWorkingTasks)
        {
            _settings = settings;
            MaxWorkingTasks = maxWorkingTasks;
            Tasks = new ObservableCollection<T>();
            Conversions = new ActionQueue<T>(() => Tasks.Where(item =>
                item.CurrentAction != _settings.Action && _settings.WorkingStates.Contains(item.State)));
        }

        public ObservableCollection<T> Tasks { get; }

        public int MaxWorkingTasks { get; set; }

        /// <summary>
        /// The working items at other actions, conversions among them.
        /// </summary>
        public ActionQueue<T> Conversions { get; }

        /// <summary>
        /// While true, waiting items get no place.
        /// </summary>
        public virtual bool NeedToSuspendExecution => false;

        protected void Insert(int index, T item)
        {
            Tasks.Insert(index, item);
        }

        protected void Remove(T item)
        {
            item.QueueItemCompleted -= QueueItemCompleted;
            Tasks.Remove(item);
            InvokedUpdateQueue();
        }

        protected void Clear()
        {
            Destroy();
        }

        protected void Move(int oldIndex, int newIndex)
        {
            if (_settings.MovableActions.Contains(Tasks[oldIndex].CurrentAction))
            {
                Tasks.Move(oldIndex, newIndex);
                InvokedUpdateQueue();
            }
        }

        /// <summary>
        /// Forgets every item, leaving the items as they are.
        /// </summary>
        protected void Destroy()
        {
            foreach (var item in Tasks)
            {
                item.QueueItemCompleted -= QueueItemCompleted;
            }
            Tasks.Clear();
        }

        /// <summary>
        /// The queue hands free places out again whenever the item gives its place back.
        /// </summary>
        protected void SubscribeToQueueItem(T item)
        {
            item.QueueItemCompleted += QueueItemCompleted;
        }

        protected void InvokedUpdateQueue()
        {
            InvokeViaDispatcher(UpdateQueue);
        }

        /// <summary>
        /// Runs a change of the queue on the thread that owns it; here, at once.
        /// </summary>
        protected virtual void InvokeViaDispatcher(Func<int, int> changeQueue)
        {
            changeQueue(MaxWorkingTasks);
        }

        /// <summary>
        /// Gives the free places to the waiting items in list order; returns the places handed
        /// out.
        /// </summary>
        private int UpdateQueue(int maxWorkingTasks)
        {
            if (NeedToSuspendExecution) return 0;

            var atAction = Tasks.Where(item => item.CurrentAction == _settings.Action).ToList();
            var free = maxWorkingTasks <= 0
                ? int.MaxValue
                : maxWorkingTasks - atAction.Count(item => _settings.WorkingStates.Contains(item.State) && item.WorkingTasksCount > 0);
            var started = 0;
            foreach (var item in atAction.Where(item => _settings.WaitingStates.Contains(item.State)))
            {
                if (started >= free) break;
                started += item.Continue(maxWorkingTasks);
            }
            return started;
        }

        private void QueueItemCompleted(object sender, EventArgs e)
        {
            InvokedUpdateQueue();
        }
    }
}
