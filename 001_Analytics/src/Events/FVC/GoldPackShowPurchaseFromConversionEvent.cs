/*
 * Event with no data, reported as show_gold_purchase_form with label 2_prices_conversion.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackShowPurchaseFromConversionEvent : IEvent
    {
    }
}
