/*
 * Describes the preselected-subscription A/B experiment to the base experiment info, supplying a
 * fixed experiment name and the chosen variant as its case.
 */
using Toggling.Experiments.PreselectedSubscription;

namespace VideoDownloader.Monetization.Analytics
{
    public class PreselectedSubscriptionExperimentInfo : Common.Experiments.Tools.ExperimentInfo
    {
        #region Fields

        private readonly PreselectedSubscriptionExperimentVariants _experimentVariant;

        #endregion

        public PreselectedSubscriptionExperimentInfo(PreselectedSubscriptionExperimentVariants experimentVariant)
        {
            _experimentVariant = experimentVariant;
        }

        #region Properties implementation

        protected override string ExperimentName { get { return "A/B_test_FVD_Preselected_Subscription"; } }
        /// <summary>
        /// Uses the enum member's name, so renaming a variant changes the case value that is
        /// reported.
        /// </summary>
        protected override string ExperimentCase { get { return _experimentVariant.ToString(); } }

        #endregion
    }
}
