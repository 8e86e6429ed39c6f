namespace Analytics.Events.FVD
{
    /// <summary>
    /// The six-month subscription was chosen.
    /// </summary>
    public class ClickSubscriptionSixMonthsEvent : PackSalesEvent
    {
        public ClickSubscriptionSixMonthsEvent(string pack) : base(pack) { }
    }
}
