/*
 * Describes one A/B experiment for analytics by overriding the two ExperimentInfo properties: a
 * fixed experiment name, and a case string built from the variant passed to the constructor.
 */
using Common.Experiments.Tools;
using RalsaBex.Tools.Experiment.SubscriptionThreePrices;

namespace VideoDownloader.Monetization.Analytics
{
    internal class SubscriptionThreePricesExperimentInfo : ExperimentInfo
    {
        #region Fields

        private readonly SubscriptionThreePricesExperimentVariants _experimentVariant;

        #endregion



        #region Ctor

        public SubscriptionThreePricesExperimentInfo(SubscriptionThreePricesExperimentVariants experimentVariant)
        {
            _experimentVariant = experimentVariant;
        }

        #endregion


        #region ExperimentName

        protected override string ExperimentName
        {
            get { return "A/B_Test_Subscription_3prices_vs_Paid"; }
        }

        #endregion


        #region ExperimentCase

        protected override string ExperimentCase
        {
            // Prefixes the enum member name with "01_", so Prices_three yields "01_Prices_three"
            // and Price_one yields "01_Price_one".
            get { return string.Format("01_{0}", _experimentVariant.ToString()); }
        }

        #endregion
    }
}
