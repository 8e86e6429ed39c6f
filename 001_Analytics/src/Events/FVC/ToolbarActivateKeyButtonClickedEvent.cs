/*
 * Event with no data, reported as show_window under Common Activation Window.
 */
namespace Analytics.Events.FVC
{
    public class ToolbarActivateKeyButtonClickedEvent : IEvent
    {
    }
}
