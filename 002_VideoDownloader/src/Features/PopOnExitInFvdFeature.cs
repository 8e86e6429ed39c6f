/*
 * Time-based business feature: the base class gets registry access and a fixed activation date,
 * and the feature applies only while the premium pack is not activated.
 */
using System;
using System.Globalization;
using Common;
using Common.Features;
using Common.Tools;
using RalsaBex;

namespace VideoDownloader.Features
{
    public class PopOnExitInFvdFeature : TimeBasedBusinessFeatureBase
    {
        /// <summary>
        /// Parsed with the invariant culture so the result does not depend on the machine's locale.
        /// </summary>
        private static readonly DateTime featureActivationDate = DateTime.Parse("10/18/2016", CultureInfo.InvariantCulture);

        private readonly IOptions _options;

        public PopOnExitInFvdFeature(IRegedit regedit, IOptions options)
            : base(regedit, featureActivationDate)
        {
            _options = options;
        }

        protected override bool IsApplicableInternal()
        {
            return !_options.PremiumPackActivated;
        }
    }
}
