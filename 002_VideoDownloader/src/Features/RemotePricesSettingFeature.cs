/*
 * Time-based feature that hands the registry and a fixed activation date to its base class; its
 * own check adds no further condition.
 */
using System;
using System.Globalization;
using Common.Features;
using Common.Tools;

namespace VideoDownloader.Features {
    public class RemotePricesSettingFeature : TimeBasedBusinessFeatureBase {
        private static readonly DateTime FeatureActivationDate = DateTime.Parse("04/25/2017", CultureInfo.InvariantCulture);

        public RemotePricesSettingFeature(IRegedit regedit) : base(regedit, FeatureActivationDate) {}

        protected override bool IsApplicableInternal() {
            return true;
        }
    }
}
