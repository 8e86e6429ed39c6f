/*
 * Event with no data that the user-behaviour sender reports as an "Open FVC" record.
 */
namespace Analytics.Events.FVC
{
    public class FvcOpenedEvent : IEvent
    {
    }
}
