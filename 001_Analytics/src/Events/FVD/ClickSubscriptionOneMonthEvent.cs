namespace Analytics.Events.FVD
{
    /// <summary>
    /// The one-month subscription was chosen.
    /// </summary>
    public class ClickSubscriptionOneMonthEvent : PackSalesEvent
    {
        public ClickSubscriptionOneMonthEvent(string pack) : base(pack) { }
    }
}
