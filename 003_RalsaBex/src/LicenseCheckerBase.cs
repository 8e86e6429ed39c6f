using System;
using System.Xml.Serialization; 
using Common;
using Common.Tools;
using Common.Tools.LicenseValidation;

namespace RalsaBex
{
    /// <summary>
    /// Shared base for premium license checkers. A key is accepted when either the premium
    /// validator or the sale validator passes it.
    /// </summary>
    public abstract class LicenseCheckerBase : ILicenseChecker
    {
        private readonly IValidator _validator;
        private readonly IValidator _superSaleKeyValidator;
        private readonly ILicenceStatusChecker _licenceStatusChecker;

        /// <summary>
        /// Subclasses read and write the stored key and the activation flag through this.
        /// </summary>
        protected readonly IOptions _options;

        #region ILicenseChecker implementation (abstract)
        
        public abstract bool EnsureLicenseIsValid();

        protected abstract void RemoveLicense(string key);
        
        public abstract void UpdateLicense();

        public void UpdateLicense(bool shouldRemoveBadKey) => UpdateLicense();

        public abstract bool IsLicenseValid();
        #endregion

        #region Constructor

        protected LicenseCheckerBase(
            IValidator validator, 
            IValidator superSaleKeyValidator,
            ILicenceStatusChecker licenceStatusChecker,
            IOptions options)
        {
            _validator = validator;
            _superSaleKeyValidator = superSaleKeyValidator;
            _licenceStatusChecker = licenceStatusChecker;
            _options = options;
        }
        #endregion

        #region ILicenseChecker implementation
        public event EventHandler LicenseUpdated;

        /// <summary>
        /// Subclasses call this after updating their cached result.
        /// </summary>
        protected virtual void OnLicenseUpdated()
        {
            if (LicenseUpdated != null)
            {
                LicenseUpdated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Check key for validity
        /// </summary>
        /// <param name="key">License key</param>
        /// <returns>Result of key check</returns>
        public KeyValidationResult CheckKey(string key, bool shouldRemoveBadKey = true)
        {
            // The sale validator is tried only if the premium validator rejects the key. The
            // status service is called only when one of them passes.
            if (_validator.Check(key) || _superSaleKeyValidator.Check(key))
            {
              ActivationValidatorResponseModel licenseStatus = GetActivationStatus(key);
              // Argument order matches SuperSalePackLicenseChecker.CheckKey: valid, banned, key, a
              // false flag, and activated on another machine.
              return new KeyValidationResult(!licenseStatus.IsBanned, licenseStatus.IsBanned, key, false, licenseStatus.ActivatedOnAnotherMachine);
            }

            // A key rejected by both validators is reported as neither valid nor banned.
            return new KeyValidationResult(false, false, key, false, false);
        }
        /// <summary>
        /// The product code "FVD" is fixed and is used for both premium and sale keys.
        /// </summary>
        private ActivationValidatorResponseModel GetActivationStatus(string key)
        {
            return _licenceStatusChecker.GetLicenceStatus(key, "FVD");
        }
        #endregion

    }
}
