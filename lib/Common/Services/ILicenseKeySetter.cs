namespace Common.Services
{
    /// <summary>
    /// Stores a licence key a user entered or a pack obtained.
    /// </summary>
    public interface ILicenseKeySetter
    {
        void SetLicenseKey(string key);
    }
}
