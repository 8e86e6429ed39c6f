using System;
using System.Threading.Tasks;

namespace Common.Tools
{
    /// <summary>
    /// Runs the work of a payment or a key check.
    /// </summary>
    public interface IExecutor
    {
        void Execute(Action action);
    }

    /// <summary>
    /// Runs the work on the thread pool, so the window that asks stays responsive.
    /// </summary>
    public class AsyncExecutor : IExecutor
    {
        public void Execute(Action action)
        {
            Task.Run(action);
        }
    }

    /// <summary>
    /// Runs the work at once, on the caller's thread.
    /// </summary>
    public class SyncExecutor : IExecutor
    {
        public void Execute(Action action)
        {
            action();
        }
    }
}
