namespace Analytics.Events.FVD
{
    /// <summary>
    /// Base for the sales steps of the paid packs and subscriptions. The text names the pack, as
    /// "premium" or "remove_branding", or the payment method with the pack, as
    /// "paypal_premium_pack" or "card_remove_branding".
    /// </summary>
    public abstract class PackSalesEvent : IEvent
    {
        protected PackSalesEvent(string pack)
        {
            Pack = pack;
        }

        /// <summary>
        /// Becomes the Google Analytics label without change.
        /// </summary>
        public string Pack { get; }
    }
}
