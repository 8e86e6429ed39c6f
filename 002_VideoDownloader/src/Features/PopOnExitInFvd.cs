using System;
using System.Globalization;
using Common;
using Common.Features;
using RalsaBex.Models;

namespace VideoDownloader.Features
{
    public class PopOnExitInFvd : TimeBasedBusinessFeatureBase
    {
        /// <summary>
        /// Parsed with the invariant culture so the date reads as October 18 on any system locale.
        /// </summary>
        private static readonly DateTime featureActivationDate = DateTime.Parse("10/18/2016", CultureInfo.InvariantCulture);

        public PopOnExitInFvd(IRegedit regedit)
            : base(regedit, featureActivationDate)
        {
        }

        /// <summary>
        /// The exit popup applies only to users without the premium pack.
        /// </summary>
        protected override bool IsApplicableInternal()
        {
            return !Options.Instance.PremiumPackActivated;
        }
    }
}
