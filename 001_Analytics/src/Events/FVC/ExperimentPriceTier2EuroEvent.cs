/*
 * Carries a currency variant string that GoogleAnalyticsSender sends unchanged as the experiment
 * action.
 */
namespace Analytics.Events.FVC
{
    public class ExperimentPriceTier2EuroEvent : IEvent
    {
        public ExperimentPriceTier2EuroEvent(string currencyVariant)
        {
            CurrencyVariant = currencyVariant;
        }

        public string CurrencyVariant { get; }
    }
}
