/*
 * Wraps a task so a playlist estimator can read its estimated time, which is taken from the task
 * on every access and not cached.
 */
using System;
using VideoDownloader.Model.Tasks;

namespace VideoDownloader.Models.VideoTaskEstimation.Data
{
    public class PlaylistEstimationData : IPlaylistEstimationData
    {
        private readonly ITask _task;

        public PlaylistEstimationData(ITask task)
        {
            _task = task;
        }

        public TimeSpan EstimatedTime => _task.EstimatedTime;
    }
}
