/*
 * Estimates a playlist task as exactly the time its data reports; unlike the single-video
 * estimator, it adds no conversion time.
 */
using System;
using VideoDownloader.Models.VideoTaskEstimation.Data;

namespace VideoDownloader.Models.VideoTaskEstimation.Estimators
{
    public class PlayListVideoEstimator : IEstimator
    {
        private readonly IPlaylistEstimationData _playlistEstimationData;

        public PlayListVideoEstimator(IPlaylistEstimationData playlistEstimationData)
        {
            _playlistEstimationData = playlistEstimationData;
        }

        public TimeSpan Estimate()
        {
                return _playlistEstimationData.EstimatedTime;
        }
    }
}
