/*
 * Event data that carries the list of incomplete download tasks given at construction and exposes
 * it through a read-only property.
 */
using System;
using System.Collections.Generic;
using VideoDownloader.ViewModels;

namespace VideoDownloader.CustomEventArgs
{
    public class DownloadsTasksChangedEventArgs : EventArgs
    {
        private IList<TaskViewModel> _downloadingTasks;
        /// <summary>
        /// Collection with incomplete downloads
        /// </summary>
        public IList<TaskViewModel> DownloadingTasks
        {
            get { return _downloadingTasks; }
        }

        public DownloadsTasksChangedEventArgs(IList<TaskViewModel> downloadingTasks)
        {
            // The reference is stored as given, so later changes to that list show through
            // DownloadingTasks.
            _downloadingTasks = downloadingTasks;
        }
    }
}
