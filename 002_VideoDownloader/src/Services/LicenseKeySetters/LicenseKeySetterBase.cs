/*
 * Stores a license key and applies it in three steps. First a subclass writes the key into its own
 * options field. Then the license manager updates the license, and last the options are written to
 * the registry.
 */
using Common.Services;
using Common.Tools.License;
using RalsaBex;

namespace VideoDownloader.Services.LicenseKeySetters
{
    public abstract class LicenseKeySetterBase : ILicenseKeySetter
    {
        private readonly IOptions _options;
        private readonly ILicenseManager _licenseManager;

        protected LicenseKeySetterBase(IOptions options, ILicenseManager licenseManager)
        {
            _options = options;
            _licenseManager = licenseManager;
        }

        public void SetLicenseKey(string key)
        {
            SetKeyToOptions(key);
            _licenseManager.UpdateLicense();
            _options.WriteToRegistry();
        }

        /// <summary>
        /// Each subclass chooses which options field receives the key.
        /// </summary>
        protected abstract void SetKeyToOptions(string key);
    }
}
