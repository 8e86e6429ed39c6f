using System;
using System.Collections.Generic;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.TaskParameter
{
    /// <summary>
    /// Where a saved task stopped: its action, its temporary files, whether it had finished or
    /// was paused. NotPersistent is a task that starts afresh.
    /// </summary>
    [Serializable]
    public class PersistentParameters
    {
        public static readonly PersistentParameters NotPersistent = new PersistentParameters(TaskAction.Download, new List<string>(), false, null);

        public PersistentParameters(TaskAction action, List<string> tempPathes, bool isFinished, ISubtaskInfo info)
        {
            Action = action;
            TempPathes = tempPathes;
            IsFinished = isFinished;
            Info = info;
        }

        public TaskAction Action { get; }
        public List<string> TempPathes { get; }
        public bool IsFinished { get; }
        public bool IsPaused { get; set; }
        public ISubtaskInfo Info { get; }
    }
}
