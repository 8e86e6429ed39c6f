using System;
using System.Collections.Generic;
using NLog;

namespace Common
{
    /// <summary>
    /// The program's usage log: tasks with their durations, and named values.
    /// </summary>
    public static class StatisticLog
    {
        private static readonly Logger Logger = LogManager.GetLogger("Statistics");
        private static readonly Dictionary<Guid, (string Name, DateTime Start)> Tasks = new Dictionary<Guid, (string, DateTime)>();

        public static Guid LogTaskStart(string name)
        {
            var id = Guid.NewGuid();
            lock (Tasks) Tasks[id] = (name, DateTime.Now);
            Logger.Info("Task started: " + name);
            return id;
        }

        public static void LogTaskEnd(Guid id)
        {
            (string Name, DateTime Start) task;
            lock (Tasks)
            {
                if (!Tasks.TryGetValue(id, out task)) return;
                Tasks.Remove(id);
            }
            Logger.Info("Task ended: " + task.Name + " after " + (DateTime.Now - task.Start));
        }

        public static void LogValues(string name, string value)
        {
            Logger.Info(name + ": " + value);
        }
    }
}
