using System;

using Common;
using Common.Mediator;
using Common.Statistics;
using Common.Tools;
using Common.Tools.LicenseValidation;

namespace RalsaBex
{
    /// <summary>
    /// License checker for the sale pack. It validates only with the sale key validator and keeps
    /// no options flag of its own.
    /// </summary>
    public class SuperSalePackLicenseChecker : ILicenseChecker
    {
        private readonly IOptions _options;
        private readonly IValidator _superSaleKeyValidator;
        private readonly ILicenceStatusChecker _licenceStatusChecker;

        private bool _isLicenseKeyValid;
        private bool _isInitialized;
        private string _licenseKey;
    
        public event EventHandler LicenseUpdated;
        
        public SuperSalePackLicenseChecker(
            IOptions options, 
            IValidator superSaleKeyValidator,
            ILicenceStatusChecker licenceStatusChecker)
        {
            _options = options;
            _superSaleKeyValidator = superSaleKeyValidator;
            _licenceStatusChecker = licenceStatusChecker;
        }

        /// <summary>
        /// Validates only the format; it does not call the status service. CheckKey is needed for
        /// ban or other-machine status.
        /// </summary>
        public void UpdateLicense()
        {
            _licenseKey = _options.SuperSalePackLicenseKey;
            _isLicenseKeyValid = _superSaleKeyValidator.Check(_licenseKey);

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
        /// The status service is asked only when the key passes the validator. The
        /// shouldRemoveBadKey argument is not used.
        /// </summary>
        public KeyValidationResult CheckKey(string key, bool shouldRemoveBadKey = true)
        {
            if (_superSaleKeyValidator.Check(key))
            {
                ActivationValidatorResponseModel licenseStatus = GetActivationStatus(key);
                // The key counts as valid exactly when it is not banned. Being activated on
                // another machine is reported but does not make it invalid.
                return new KeyValidationResult(!licenseStatus.IsBanned, licenseStatus.IsBanned, key, false, licenseStatus.ActivatedOnAnotherMachine); 
            }

            return new KeyValidationResult(false, false, key, false, false);
        }

        private ActivationValidatorResponseModel GetActivationStatus(string key)
        {
            // Every status query uses the fixed product code "FVD".
            return _licenceStatusChecker.GetLicenceStatus(key, "FVD");
        }
    }
}
