namespace Analytics.Events.FVD
{
    /// <summary>
    /// The purchase form of a paid pack was shown.
    /// </summary>
    public class ShowPaidOfferEvent : PackSalesEvent
    {
        public ShowPaidOfferEvent(string pack) : base(pack) { }
    }
}
