using System;

namespace DownloaderCommon.Actions
{
    /// <summary>
    /// An item of a queue: the queue hands it free places through Continue.
    /// </summary>
    public interface IQueueItem
    {
        /// <summary>
        /// Starts or goes on working with at most count parallel places (0: no limit); returns the
        /// places it takes now.
        /// </summary>
        int Continue(int count);

        /// <summary>
        /// The places the item takes now.
        /// </summary>
        int WorkingTasksCount { get; }
    }

    /// <summary>
    /// Something with a state.
    /// </summary>
    public interface IStatefulProcess
    {
        State State { get; set; }
    }

    /// <summary>
    /// Something that starts, stops and starts over.
    /// </summary>
    public interface IPlayable
    {
        void Start(object parameters = null);
        void Stop();
        void Restart();
    }

    /// <summary>
    /// Something that waits for its turn in a queue.
    /// </summary>
    public interface IWaitable
    {
        void Wait();
    }

    /// <summary>
    /// Tells its queue that it gave its place back.
    /// </summary>
    public interface IQueueItemCompleted
    {
        event EventHandler QueueItemCompleted;
    }

    public interface IPausable
    {
        void Pause();
        void Resume();
    }

    /// <summary>
    /// A queue whose items hold queues of their own: they ask it whether to hold their work.
    /// </summary>
    public interface IHierarchicalQueueN
    {
        bool NeedToSuspendExecution { get; }
    }
}
