namespace Common.Tools.License
{
    /// <summary>
    /// Keeps one pack's licence: the stored key and whether it is valid.
    /// </summary>
    public interface ILicenseManager
    {
        string Key { get; }

        void UpdateLicense();

        bool EnsureLicenseIsValid();
    }
}
