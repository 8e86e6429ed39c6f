/*
 * Event with no data, reported as activation under Common Activation Window.
 */
namespace Analytics.Events.FVC
{
    public class LicenseKeyActivatedInCommonActivationWindowEvent : IEvent
    {
    }
}
