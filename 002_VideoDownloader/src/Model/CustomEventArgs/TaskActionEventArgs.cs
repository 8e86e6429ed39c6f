/*
 * Carries the task action an event reports, fixed when the event is raised.
 */
using System;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.CustomEventArgs
{
    public class TaskActionEventArgs : EventArgs
    {
        public TaskActionEventArgs(TaskAction action)
        {
            Action = action;
        }

        public TaskAction Action { get; }
    }
}
