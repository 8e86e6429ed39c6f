namespace Common.Tools.LicenseValidation
{
    /// <summary>
    /// The activation server's answer about a key.
    /// </summary>
    public class ActivationValidatorResponseModel
    {
        /// <summary>
        /// The server's yes: the key is activated for this machine. False unless it says so.
        /// </summary>
        public bool IsActivated { get; set; }

        public bool IsBanned { get; set; }

        public bool ActivatedOnAnotherMachine { get; set; }
    }
}
