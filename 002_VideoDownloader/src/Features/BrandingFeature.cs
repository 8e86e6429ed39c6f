using System;
using Common.Features;
using Common.Tools;
using RalsaBex;

namespace VideoDownloader.Features
{
    /// <summary>
    /// The program's mark on the videos it converts, for every installation without the premium
    /// pack.
    /// </summary>
    public class BrandingFeature : TimeBasedBusinessFeatureBase
    {
        private readonly IOptions _options;

        public BrandingFeature(IRegedit regedit, IOptions options)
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
