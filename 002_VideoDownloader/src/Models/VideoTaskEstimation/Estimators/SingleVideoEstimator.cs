/*
 * Estimates one video's remaining time, and in some cases adds an assumed conversion time to the
 * download time.
 */
using System;
using VideoDownloader.Model.Enums;
using VideoDownloader.Models.VideoTaskEstimation.Data;

namespace VideoDownloader.Models.VideoTaskEstimation.Estimators
{
    public class SingleVideoEstimator : IEstimator
    {
        private readonly ISingleVideoEstimationData _singleVideoEstimationData;
        private readonly TimeSpan _downloadTimeLimit = TimeSpan.FromHours(3);

        public SingleVideoEstimator(ISingleVideoEstimationData singleVideoEstimationData)
        {
            _singleVideoEstimationData = singleVideoEstimationData;
        }

        public TimeSpan Estimate()
        {
            var estimatedTime = TimeSpan.Zero;

            var downloadTime = _singleVideoEstimationData.EstimatedTime;
            // The download time is returned unchanged when it is already at least three hours, or
            // when the task is not currently downloading.
            if (downloadTime >= _downloadTimeLimit || _singleVideoEstimationData.CurrentAction != TaskAction.Download)
            {
                estimatedTime = downloadTime;
            }
            else
            {
                if (_singleVideoEstimationData.SelectedAction != TaskAction.Convert && _singleVideoEstimationData.SelectedAction != TaskAction.Download)
                {
                    estimatedTime = downloadTime;
                }
                else
                {
                    // This applies only when the selected action is Convert or Download.
                    // Conversion time is size divided by a fixed 400000 per second: a size of
                    // 80,000,000 adds 200 seconds, so a 10-minute download becomes 13 minutes 20
                    // seconds.
                    var size = _singleVideoEstimationData.Size;
                    var averageConversionSpeed = 400000;
                    var conversionTime = TimeSpan.FromSeconds(size * 1.0 / averageConversionSpeed);
                    estimatedTime = downloadTime + conversionTime;
                }
            }
            return estimatedTime;
        }
    }
}
