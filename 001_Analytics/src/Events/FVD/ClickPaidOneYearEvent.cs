namespace Analytics.Events.FVD
{
    /// <summary>
    /// The one-year price of a paid pack was chosen.
    /// </summary>
    public class ClickPaidOneYearEvent : PackSalesEvent
    {
        public ClickPaidOneYearEvent(string pack) : base(pack) { }
    }
}
