/*
 * Passes a fixed activation date to the time-based business feature base and makes the feature
 * apply only while the premium pack is not activated.
 */
using Common;
using Common.Features;
using Common.Tools;
using RalsaBex;
using System;

namespace VideoDownloader.Features
{
    public class VideoDurationConstraintFeature : TimeBasedBusinessFeatureBase
    {
        private readonly IOptions _options;
        private static readonly DateTime _featureActivationDate = new DateTime(2017, 6, 26);

        public VideoDurationConstraintFeature(IRegedit regedit, IOptions options)
            : base(regedit, _featureActivationDate)
        {
            _options = options;
        }

        protected override bool IsApplicableInternal()
        {
            // Applicability is the negation of the premium flag, so activating the pack turns this
            // duration constraint off.
            return !_options.PremiumPackActivated;
        }
    }
}
