/*
 * Supplies one video's estimation inputs: expected time, Size, and both the current and the
 * selected task action.
 */
using System;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Models.VideoTaskEstimation.Data
{
    public interface ISingleVideoEstimationData
    {
        TimeSpan EstimatedTime { get; }
        long Size { get; }
        TaskAction CurrentAction { get; }
        TaskAction SelectedAction { get; }
    }
}
