namespace Analytics.Events.FVC
{
    ///<summary>
    /// Event handled when the user unlocks the speed pack pop up and buy it.
    /// is sent with the payment system as argument
    ///</summary>
    public class GiraffeSpeedPackSaleEvent : IEvent
    {
        /// <summary>
        /// Becomes the Google Analytics label without change.
        /// </summary>
        public string CodePaymentSystem { get; }

        ///<summary>
        /// Initializes event associated with speed pack purchase.
        ///
        /// Parameters:
        /// [codePaymentSystem] - payment system can be "fastspring" or "paypal".
        ///</summary>
        public GiraffeSpeedPackSaleEvent(string codePaymentSystem)
        {
            CodePaymentSystem = codePaymentSystem;
        }
    }
}
