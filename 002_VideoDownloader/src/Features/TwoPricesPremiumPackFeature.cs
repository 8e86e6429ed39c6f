/*
 * Time-based business feature whose own applicability check passes only while the premium pack is
 * not activated, with the activation date and registry wrapper handed to the base class.
 */
using System;
using Common;
using Common.Features;
using Common.Tools;
using RalsaBex;
using System.Globalization;

namespace VideoDownloader.Features
{
    public class TwoPricesPremiumPackFeature : TimeBasedBusinessFeatureBase
    {
        /// <summary>
        /// The invariant culture keeps this month-first string from being read differently under
        /// other locales.
        /// </summary>
        static readonly DateTime FeatureActivationDate = DateTime.Parse("11/27/2016", CultureInfo.InvariantCulture);

        readonly IOptions _options;

        public TwoPricesPremiumPackFeature(IRegedit regedit, IOptions options)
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
