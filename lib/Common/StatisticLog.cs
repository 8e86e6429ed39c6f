/*
 * Logs task durations and named values to the "Statistics" logger, but only once activation is
 * stored under the user's registry key. The flag is read from there on first use and cached, and
 * activation writes it and updates the cache.
 */
using System;
using System.Collections.Generic;
using Common.Tools;
using NLog;

namespace Common
{
    /// <summary>
    /// The program's usage log: tasks with their durations, and named values. It is kept once the
    /// statistics service has been activated, which the first run does.
    /// </summary>
    public static class StatisticLog
    {
        private const string ActivatedValue = "StatisticsServiceActivated";
        private static readonly Logger Logger = LogManager.GetLogger("Statistics");
        private static readonly Regedit Regedit = new Regedit(Hive.CurrentUser, ConstantPaths.WorkDownloaderRegistryKey);
        private static readonly Dictionary<Guid, (string Name, DateTime Start)> Tasks = new Dictionary<Guid, (string, DateTime)>();
        private static bool? _isActivated;

        private static bool IsActivated
        {
            get
            {
                if (_isActivated == null)
                {
                    using (var session = Regedit.OpenReadonlySession()) _isActivated = session.GetValue(ActivatedValue, false);
                }
                return _isActivated.Value;
            }
        }

        public static void ActivateStatisticsService()
        {
            using (var session = Regedit.OpenSession()) session.SetValue(ActivatedValue, true);
            _isActivated = true;
        }

        public static Guid LogTaskStart(string name)
        {
            var id = Guid.NewGuid();
            // A task started before activation still gets an id but is not recorded, so its
            // LogTaskEnd finds nothing and logs nothing.
            if (!IsActivated) return id;
            lock (Tasks) Tasks[id] = (name, DateTime.Now);
            Logger.Info("Task started: " + name);
            return id;
        }

        public static void LogTaskEnd(Guid id)
        {
            (string Name, DateTime Start) task;
            lock (Tasks)
            {
                // An unknown id, or one already ended, returns without logging. Because the id is
                // removed under the lock, only one end of a given id reports.
                if (!Tasks.TryGetValue(id, out task)) return;
                Tasks.Remove(id);
            }
            // The duration prints as a TimeSpan: a task of two and a half seconds shows as
            // 00:00:02.5000000.
            Logger.Info("Task ended: " + task.Name + " after " + (DateTime.Now - task.Start));
        }

        public static void LogValues(string name, string value)
        {
            if (!IsActivated) return;
            Logger.Info(name + ": " + value);
        }
    }
}
