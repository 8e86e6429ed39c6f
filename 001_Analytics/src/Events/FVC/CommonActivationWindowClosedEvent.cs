/*
 * Event with no data, reported as close_window under Common Activation Window.
 */
namespace Analytics.Events.FVC
{
    public class CommonActivationWindowClosedEvent : IEvent
    {
    }
}
