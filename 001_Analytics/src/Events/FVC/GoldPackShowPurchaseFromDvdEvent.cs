/*
 * Event with no data, reported as show_gold_purchase_form with label 2_prices_DVD.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackShowPurchaseFromDvdEvent : IEvent
    {
    }
}
