namespace Analytics.Events.FVC
{
    // Sent when "Check key" button is pressed in activation window and no keys are found.
    public class ReactivateKeyFailedEvent : IEvent
    {
    }

    // Sent when "Check key" button is successfully activated.
    public class ReactivateKeySuccessEvent : IEvent
    {
    }

    // Sent when popup window with button "Check key" is shown.
    public class ReactivateKeyShowEvent : IEvent
    {
    }
}
