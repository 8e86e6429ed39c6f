using System;
using System.Xml.Serialization; 
using Common;
using Common.Tools;
using Common.Tools.LicenseValidation;

namespace RalsaBex
{
    /// <summary>
    /// Shared base for premium license managers. A key is checked by the licence checker given,
    /// which accepts it when one of its validators and then the activation server pass it.
    /// </summary>
    public abstract class LicenseCheckerBase : ILicenseChecker
    {
        private readonly Common.Tools.License.ILicenseChecker _licenseChecker;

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
            Common.Tools.License.ILicenseChecker licenseChecker,
            IOptions options)
        {
            _licenseChecker = licenseChecker;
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
            return _licenseChecker.CheckKey(key);
        }
        #endregion

    }
}
