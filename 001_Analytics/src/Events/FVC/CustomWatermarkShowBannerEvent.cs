/*
 * Event with no data, reported by both the Google and user-behaviour senders.
 */
namespace Analytics.Events.FVC
{
    public class CustomWatermarkShowBannerEvent : IEvent
    {
    }
}
