namespace Common.Tools.LicenseValidation
{
    /// <summary>
    /// Online status of a key for a product.
    /// </summary>
    public interface ILicenceStatusChecker
    {
        ActivationValidatorResponseModel GetLicenceStatus(string key, string product);
    }
}
