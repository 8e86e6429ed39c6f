using Common.Services;

namespace Common.Tools.License
{
    /// <summary>
    /// One pack's checker, which tells whether a key is that pack's, and the setter that stores it.
    /// </summary>
    public interface ILicenseAccessor
    {
        ILicenseChecker LicenseChecker { get; }

        ILicenseKeySetter LicenseKeySetter { get; }
    }

    public class LicenseAccessor : ILicenseAccessor
    {
        public LicenseAccessor(ILicenseChecker licenseChecker, ILicenseKeySetter licenseKeySetter)
        {
            LicenseChecker = licenseChecker;
            LicenseKeySetter = licenseKeySetter;
        }

        public ILicenseChecker LicenseChecker { get; }

        public ILicenseKeySetter LicenseKeySetter { get; }
    }
}
