/*
 * Keeps a total of estimated time. Each time the provider signals a change, it fetches the current
 * estimators, adds up their estimates and raises EstimationUpdate with the sum.
 */
using System;
using VideoDownloader.Models.VideoTaskEstimation.Estimators;

namespace VideoDownloader.Models.VideoTaskEstimation
{
    public class EstimationTimeUpdater : IEstimationTimeUpdater
    {
        public event EventHandler<EstimationTimeUpdateEventArgs> EstimationUpdate;

        private readonly IEstimatorsProvider _estimatorsProvider;

        public EstimationTimeUpdater(IEstimatorsProvider estimatorsProvider)
        {
            _estimatorsProvider = estimatorsProvider;
            _estimatorsProvider.EstimationChanged += (s, a) =>
            {
                UpdateEstimation();
            };
       }

        private void UpdateEstimation()
        {
            // With no estimators the sum stays zero and the event is still raised; estimates of 2
            // minutes and 30 seconds give 2:30.
            var newEstimatedTime = TimeSpan.Zero;
            foreach (var estimator in _estimatorsProvider.GetEstimators())
            {
                newEstimatedTime += estimator.Estimate();
            }
            EstimationUpdate?.Invoke(this, new EstimationTimeUpdateEventArgs(newEstimatedTime));
        }
    }

    public class EstimationTimeUpdateEventArgs : EventArgs
    {
        public TimeSpan Estimation { get; }

        public EstimationTimeUpdateEventArgs(TimeSpan newEstimation)
        {
            Estimation = newEstimation;
        }
    }
}
