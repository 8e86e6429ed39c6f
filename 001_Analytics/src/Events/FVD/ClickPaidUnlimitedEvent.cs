namespace Analytics.Events.FVD
{
    /// <summary>
    /// The unlimited price of a paid pack was chosen.
    /// </summary>
    public class ClickPaidUnlimitedEvent : PackSalesEvent
    {
        public ClickPaidUnlimitedEvent(string pack) : base(pack) { }
    }
}
