/*
 * Builds the three-prices experiment from fixed variant weights, a random source for the draw,
 * registry-based storage over the injected IRegedit and a variant converter. Each GetExperiment
 * call returns a new experiment object built from those parts.
 */
using System.Collections.Generic;
using Common.Experiments.Tools;
using Common.Tools;
using RalsaBex.Tools.Experiment.SubscriptionThreePrices;
using Toggling.Experiments;

namespace VideoDownloader.Tools.Experiments
{
    public class SubscriptionThreePricesExperimentFactory : IExperimentFactory<SubscriptionThreePricesExperimentVariants>
    {
        #region Fields

        private readonly IRegedit _regedit;

        #endregion



        #region Ctor

        public SubscriptionThreePricesExperimentFactory(IRegedit regedit)
        {
            _regedit = regedit;
        }

        #endregion


        #region GetExperiment

        public IExperiment<SubscriptionThreePricesExperimentVariants>
            GetExperiment()
        {
            // Price_one has weight 100 and Prices_three weight 0; changing the split means editing
            // these integers, which go to EngagedCroupier together with an OrdinaryRandom source.
            var variantRates = new Dictionary<SubscriptionThreePricesExperimentVariants, int>
                               {
                                   {SubscriptionThreePricesExperimentVariants.Price_one, 100},
                                   {SubscriptionThreePricesExperimentVariants.Prices_three, 0}
                               };
            var croupier = new EngagedCroupier<SubscriptionThreePricesExperimentVariants>(variantRates, new OrdinaryRandom());
            // The storage uses _regedit, the only state this factory keeps; each call makes fresh
            // variants, croupier and converter objects.
            return new SubscriptionThreePricesExperiment(new ExperimentVariants<SubscriptionThreePricesExperimentVariants>(),
                                                                                               croupier,
                                                                                               new RegistryBasedVariantStorage(_regedit),
                                                                                               new VariantConverter<SubscriptionThreePricesExperimentVariants>());
        }

        #endregion
    }
}
