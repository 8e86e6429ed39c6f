/*
 * Event with no data, reported as show_banner under the NPS category.
 */
namespace Analytics.Events.FVC
{
    public class FeedbackBannerShownEvent : IEvent
    {
    }
}
