/*
 * Event with no data, reported as show_gold_purchase_form under Sales Pipeline with no label.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackShowPurchaseEvent : IEvent
    {
    }
}
