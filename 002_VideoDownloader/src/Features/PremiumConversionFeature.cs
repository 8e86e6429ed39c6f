using System;
using Common.Features;
using Common.Tools;
using RalsaBex;

namespace VideoDownloader.Features
{
    /// <summary>
    /// The premium conversion formats, offered for sale to every installation without the premium
    /// pack.
    /// </summary>
    public class PremiumConversionFeature : TimeBasedBusinessFeatureBase
    {
        private readonly IOptions _options;

        public PremiumConversionFeature(IRegedit regedit, IOptions options)
            : base(regedit, DateTime.MinValue)
        {
            _options = options;
        }

        protected override bool IsApplicableInternal()
        {
            return !_options.PremiumPackActivated;
        }
    }
}
