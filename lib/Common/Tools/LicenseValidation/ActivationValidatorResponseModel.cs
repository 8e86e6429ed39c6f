namespace Common.Tools.LicenseValidation
{
    /// <summary>
    /// The activation server's answer about a key.
    /// </summary>
    public class ActivationValidatorResponseModel
    {
        public bool IsBanned { get; set; }

        public bool ActivatedOnAnotherMachine { get; set; }
    }
}
