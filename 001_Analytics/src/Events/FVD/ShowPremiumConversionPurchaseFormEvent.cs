namespace Analytics.Events.FVD
{
    /// <summary>
    /// Sent when the premium conversion purchase form is shown, because the user picked a premium
    /// output format.
    /// </summary>
    public class ShowPremiumConversionPurchaseFormEvent : IEvent
    {
        public ShowPremiumConversionPurchaseFormEvent(string premiumFormat)
        {
            PremiumFormat = premiumFormat;
        }

        public string PremiumFormat { get; }
    }
}
