/*
 * Event with no data, reported as show_gold_purchase_form with label 2_prices_help.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackShowPurchaseFromMenuEvent : IEvent
    {
    }
}
