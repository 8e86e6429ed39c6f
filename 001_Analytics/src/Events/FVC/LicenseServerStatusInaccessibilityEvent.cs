/*
 * Event with no data, reported to Google Analytics as host_server_changed.
 */
namespace Analytics.Events.FVC
{
    public class LicenseServerStatusInaccessibilityEvent : IEvent
    {
    }
}
