namespace Analytics.Events.FVD
{
    /// <summary>
    /// The unlimited subscription was chosen.
    /// </summary>
    public class ClickSubscriptionUnlimitedEvent : PackSalesEvent
    {
        public ClickSubscriptionUnlimitedEvent(string pack) : base(pack) { }
    }
}
