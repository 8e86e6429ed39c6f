using System.Linq;

namespace DownloaderCommon
{
    /// <summary>
    /// The state of a task or a queue item. States are singletons, so they compare by reference.
    /// </summary>
    public sealed class State
    {
        public static readonly State Initialized = new State("Initialized");
        public static readonly State Waiting = new State("Waiting");
        public static readonly State Working = new State("Working");
        public static readonly State Paused = new State("Paused");
        public static readonly State Error = new State("Error");
        public static readonly State Finished = new State("Finished");

        /// <summary>
        /// States of an item that waits for a free place in a queue.
        /// </summary>
        public static readonly State[] QueueWaitingStates = { Initialized, Waiting };

        /// <summary>
        /// States of an item that holds a place in a queue.
        /// </summary>
        public static readonly State[] QueueWorkingStates = { Working, Paused };

        private readonly string _name;

        private State(string name)
        {
            _name = name;
        }

        public bool IsQueued()
        {
            return QueueWaitingStates.Contains(this);
        }

        public bool IsFinished()
        {
            return this == Finished;
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
