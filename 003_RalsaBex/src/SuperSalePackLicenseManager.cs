using System;

using Common;
using Common.Mediator;
using Common.Statistics;
using Common.Tools;
using Common.Tools.License;
using Common.Tools.LicenseValidation;

namespace RalsaBex
{
    /// <summary>
    /// License manager for the sale pack. It checks the sale key with the checker given, which
    /// accepts only sale keys, and keeps no options flag of its own.
    /// </summary>
    public class SuperSalePackLicenseManager : ILicenseChecker, ILicenseManager
    {
        private readonly IOptions _options;
        private readonly Common.Tools.License.ILicenseChecker _licenseChecker;

        private bool _isLicenseKeyValid;
        private bool _isInitialized;
        private string _licenseKey;
    
        public event EventHandler LicenseUpdated;
        
        public SuperSalePackLicenseManager(
            IOptions options, 
            Common.Tools.License.ILicenseChecker licenseChecker)
        {
            _options = options;
            _licenseChecker = licenseChecker;
        }

        public string Key => _options.SuperSalePackLicenseKey;

        /// <summary>
        /// Checks the stored key as CheckKey does: its form, then the activation server.
        /// </summary>
        public void UpdateLicense()
        {
            _licenseKey = _options.SuperSalePackLicenseKey;
            _isLicenseKeyValid = CheckKey(_licenseKey).IsKeyValid;

            if (!_isInitialized)
            {
                _isInitialized = true;
            }

            // Raised on every update, whether or not the result changed.
            if (LicenseUpdated != null)
            {
                LicenseUpdated(this, EventArgs.Empty);
            }
        }

        public void UpdateLicense(bool shouldRemoveBadKey) => UpdateLicense();

        public bool IsLicenseValid() => _isLicenseKeyValid;

        public bool EnsureLicenseIsValid()
        {
            if (!_isInitialized)
            {
                UpdateLicense();
            }

            return _isLicenseKeyValid;
        }

        /// <summary>
        /// The shouldRemoveBadKey argument is not used.
        /// </summary>
        public KeyValidationResult CheckKey(string key, bool shouldRemoveBadKey = true)
        {
            return _licenseChecker.CheckKey(key);
        }
    }
}
