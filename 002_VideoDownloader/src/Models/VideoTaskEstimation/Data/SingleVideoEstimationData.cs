/*
 * Exposes the figures a single-video estimator needs, reading each from the wrapped task on every
 * access.
 */
using System;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Model.Subtasks;

namespace VideoDownloader.Models.VideoTaskEstimation.Data
{
    public class SingleVideoEstimationData : ISingleVideoEstimationData
    {
        private readonly ITask _task;

        public SingleVideoEstimationData(ITask task)
        {
            _task = task;
        }

        public TimeSpan EstimatedTime => _task.EstimatedTime;

        public TaskAction CurrentAction => _task.CurrentAction; 
        
        /// <summary>
        /// These two read through an as-cast to ISubtask and dereference it directly, so the task
        /// must implement ISubtask.
        /// </summary>
        public TaskAction SelectedAction => (_task as ISubtask).Info.SelectedAction;

        public long Size => (_task as ISubtask).Info.SelectedQuality.m_size;
    }
}
