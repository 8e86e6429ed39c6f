/*
 * Marks a time-based business feature as applicable only while the options say the premium pack is
 * not activated; the registry wrapper and a fixed activation date go to the base class.
 */
using System;
using Common;
using Common.Features;
using Common.Tools;
using RalsaBex;
using System.Globalization;

namespace VideoDownloader.Features
{
    public class TwoPricesPremiumConvertionFeature : TimeBasedBusinessFeatureBase
    {
        /// <summary>
        /// Parsed with the invariant culture so the month-first string is read the same way under
        /// any machine locale.
        /// </summary>
        static readonly DateTime FeatureActivationDate = DateTime.Parse("11/27/2016", CultureInfo.InvariantCulture);

        readonly IOptions _options;

        public TwoPricesPremiumConvertionFeature(IRegedit regedit, IOptions options)
            : base(regedit, FeatureActivationDate)
        {
            _options = options;
        }

        protected override bool IsApplicableInternal()
        {
            return !_options.PremiumPackActivated;
        }
    }
}
