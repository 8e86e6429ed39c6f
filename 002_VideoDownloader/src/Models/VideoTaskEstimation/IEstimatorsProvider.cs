/*
 * Hands out the current estimators and raises EstimationChanged; a listener can call GetEstimators
 * again after it fires.
 */
using System;
using System.Collections.Generic;
using VideoDownloader.Models.VideoTaskEstimation.Estimators;

namespace VideoDownloader.Models.VideoTaskEstimation
{
    public interface IEstimatorsProvider
    {
        event EventHandler EstimationChanged;

        IEnumerable<IEstimator> GetEstimators();
    }
}
