/*
 * Puts the key into the options' LicenseKey field. The base class then updates the license and
 * writes the options to the registry.
 */
using Common.Tools.License;
using RalsaBex;

namespace VideoDownloader.Services.LicenseKeySetters
{
    public class PremiumPackLicenseKeySetter : LicenseKeySetterBase
    {
        private readonly IOptions _options;
        public PremiumPackLicenseKeySetter(IOptions options, ILicenseManager licenseManager) : base(options, licenseManager)
        {
            _options = options;
        }

        protected override void SetKeyToOptions(string key)
        {
            _options.LicenseKey = key;
        }
    }
}
