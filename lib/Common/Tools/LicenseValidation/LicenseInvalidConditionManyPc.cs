namespace Common.Tools.LicenseValidation
{
    /// <summary>
    /// A key already activated on another PC is not valid here.
    /// </summary>
    public class LicenseInvalidConditionManyPc
    {
        public bool IsInvalid(ActivationValidatorResponseModel licenseStatus)
        {
            return licenseStatus.ActivatedOnAnotherMachine;
        }
    }
}
