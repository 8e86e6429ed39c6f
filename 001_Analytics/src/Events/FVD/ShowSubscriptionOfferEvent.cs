namespace Analytics.Events.FVD
{
    /// <summary>
    /// The purchase form of a subscription was shown.
    /// </summary>
    public class ShowSubscriptionOfferEvent : PackSalesEvent
    {
        public ShowSubscriptionOfferEvent(string pack) : base(pack) { }
    }
}
