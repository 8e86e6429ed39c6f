/*
 * Gates a wrapped business feature so that it applies only while the wrapping pack is not
 * activated.
 */
using System;
using Common.Features;

namespace VideoDownloader.Features
{
    public class GiraffeFeatureDeterminator : IBusinessFeature
    {
        private readonly IBusinessFeature _feature;
        private readonly Func<bool> _getIsWrappingPackActivated;

        public GiraffeFeatureDeterminator(IBusinessFeature feature, Func<bool> getIsWrappingPackActivated)
        {
            _feature = feature;
            _getIsWrappingPackActivated = getIsWrappingPackActivated;
        }

        /// <summary>
        /// Short-circuits, so the activation callback runs only when the inner feature already
        /// applies.
        /// </summary>
        public bool IsApplicable() { return _feature.IsApplicable() && (!_getIsWrappingPackActivated()); } 
    }
}
