using System;

namespace DownloaderCommon.CustomEventArgs
{
    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(double progress)
        {
            Progress = progress;
        }

        /// <summary>
        /// Per cent done, 0 to 100.
        /// </summary>
        public double Progress { get; }
    }

    public class CompletedEventArgs : EventArgs
    {
        public CompletedEventArgs(object result = null)
        {
            Result = result;
        }

        /// <summary>
        /// What the task hands on when it ends, if anything.
        /// </summary>
        public object Result { get; }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(State state)
        {
            State = state;
        }

        public State State { get; }
    }

    public class SizeChangedEventArgs : EventArgs
    {
        public SizeChangedEventArgs(double size)
        {
            Size = size;
        }

        /// <summary>
        /// In kilobytes.
        /// </summary>
        public double Size { get; }
    }
}
