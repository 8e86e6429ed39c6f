/*
 * A single estimator that computes and returns a TimeSpan on demand.
 */
using System;
using VideoDownloader.Model;

namespace VideoDownloader.Models.VideoTaskEstimation.Estimators
{
    public interface IEstimator
    {
        TimeSpan Estimate();
    }
}
