/*
 * Keeps the tasks of one queue so that pause, resume, stop, speed limit and state questions can be
 * put to all of them at once. The list is guarded by a lock on itself. Every bulk method works on
 * a copy taken by Snapshot, so the tasks' own methods, which may raise events or block, run
 * outside the lock. Tasks in the wrong state are skipped rather than refused.
 */
using System.Collections.Generic;
using System.Linq;
using DownloaderCommon;
using VideoDownloader.Model.Tasks;

namespace VideoDownloader.Model.TaskManagers
{
    /// <summary>
    /// The tasks behind a queue's rows, for what is done to all of them at once.
    /// </summary>
    public class TaskCollection<T> where T : ITask
    {
        /// <summary>
        /// Only Add, Remove, RemoveAll and Snapshot touch this list, each under a lock on the list
        /// itself.
        /// </summary>
        private readonly List<T> _tasks = new List<T>();

        public void Add(T task)
        {
            lock (_tasks)
            {
                _tasks.Add(task);
            }
        }

        public void Remove(T task)
        {
            lock (_tasks)
            {
                _tasks.Remove(task);
            }
        }

        /// <summary>
        /// Stops every task and forgets it.
        /// </summary>
        public void RemoveAll()
        {
            // Each task is stopped before the list is emptied, so no task is dropped while it
            // still runs.
            foreach (var task in Snapshot())
            {
                task.Stop();
            }
            lock (_tasks)
            {
                _tasks.Clear();
            }
        }

        public void PauseAll()
        {
            foreach (var task in Snapshot().Where(task => task.State == State.Working))
            {
                task.Pause();
            }
        }

        public void ResumeAll()
        {
            foreach (var task in Snapshot().Where(task => task.State == State.Paused))
            {
                task.Resume();
            }
        }

        public void SetSpeedLimit(int speedLimit)
        {
            foreach (var task in Snapshot())
            {
                task.SpeedLimit = speedLimit;
            }
        }

        /// <summary>
        /// All gives true on an empty sequence, so with no tasks IsAllPaused, IsAllFailed and
        /// IsAllCompleted are all true, while both Any checks give false.
        /// </summary>
        public bool IsAllPaused() => Snapshot().All(task => task.State == State.Paused);
        public bool IsAllFailed() => Snapshot().All(task => task.State == State.Error);
        public bool IsAllCompleted() => Snapshot().All(task => task.State == State.Finished);
        public bool IsAnyTaskWorking() => Snapshot().Any(task => task.State == State.Working);
        public bool IsAnyTaskPaused() => Snapshot().Any(task => task.State == State.Paused);

        /// <summary>
        /// The mean progress of the tasks in per cent; 0 with none.
        /// </summary>
        public double GetTotalProgress()
        {
            var tasks = Snapshot();
            // Average throws on an empty sequence, hence the check; example: tasks at 0 and 50 per
            // cent give 25.
            return tasks.Count == 0 ? 0 : tasks.Average(task => task.Progress);
        }

        private List<T> Snapshot()
        {
            lock (_tasks)
            {
                return _tasks.ToList();
            }
        }
    }
}
