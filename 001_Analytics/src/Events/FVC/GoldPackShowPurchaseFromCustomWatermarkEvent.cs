/*
 * Event with no data that both the Google and user-behaviour senders report as a purchase-form
 * display.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackShowPurchaseFromCustomWatermarkEvent : IEvent
    {
    }
}
