/*
 * Publishes estimation time changes through one event carrying EstimationTimeUpdateEventArgs.
 */
using System;

namespace VideoDownloader.Models.VideoTaskEstimation
{
    public interface IEstimationTimeUpdater
    {
        event EventHandler<EstimationTimeUpdateEventArgs> EstimationUpdate;
    }
}
