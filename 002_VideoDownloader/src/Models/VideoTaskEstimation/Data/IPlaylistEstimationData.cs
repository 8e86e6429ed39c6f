/*
 * Holds the estimated total time for a playlist task as a TimeSpan.
 */
using System;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Models.VideoTaskEstimation.Data
{
    public interface IPlaylistEstimationData
    {
        TimeSpan EstimatedTime { get; }
    }
}
