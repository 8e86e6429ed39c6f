using System.Collections.Generic;
using Common.Services;

namespace Common.Tools.License
{
    /// <summary>
    /// Sets a key through every accessor whose checker finds it valid; a key that no checker finds
    /// valid is not stored.
    /// </summary>
    public class AggregatedLicenseKeySetter : ILicenseKeySetter
    {
        private readonly List<ILicenseAccessor> _licenseAccessors;

        public AggregatedLicenseKeySetter(List<ILicenseAccessor> licenseAccessors)
        {
            _licenseAccessors = licenseAccessors;
        }

        public void SetLicenseKey(string key)
        {
            foreach (var licenseAccessor in _licenseAccessors)
            {
                if (licenseAccessor.LicenseChecker.CheckKey(key).IsKeyValid)
                {
                    licenseAccessor.LicenseKeySetter.SetLicenseKey(key);
                }
            }
        }
    }
}
