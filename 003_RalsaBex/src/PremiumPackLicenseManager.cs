/*
 * Keeps the premium pack licence state in step with the key stored in options. UpdateLicense reads
 * the key, checks it through the base class's checker and caches the result. It then raises
 * LicenseUpdated, which runs the constructor's callback, and sends a deactivation statistic if the
 * pack was active but the key now fails. Finally it writes the result back to PremiumPackActivated
 * and, when the key is valid, broadcasts an activation message through the mediator.
 * IsLicenseValid only returns the cached result, so it reads false until an update has run;
 * EnsureLicenseIsValid runs that first update lazily.
 */
using System;
using System.Xml.Serialization; 
using Common;
using Common.Tools;
using Common.Mediator;
using Common.Statistics;
using Common.Tools.License;
using Common.Tools.LicenseValidation;

namespace RalsaBex
{
    public class PremiumPackLicenseManager : LicenseCheckerBase, ILicenseManager
    {
        private readonly IStatisticsCollector _deactivationStatisticsCollector;
        private bool _isLicenseKeyValid;
        private string _licenseKey;
        private bool _isInitialized;

        #region Constructor

        /// <summary>
        /// beforeLicenseRefreshed runs on every update, after the check and before the activation
        /// flag is rewritten.
        /// </summary>
        public PremiumPackLicenseManager(
            IOptions options, 
            Common.Tools.License.ILicenseChecker licenseChecker,
            IStatisticsCollector deactivationStatisticsCollector,
            Action beforeLicenseRefreshed)
            : base(licenseChecker, options)
        {
            _deactivationStatisticsCollector = deactivationStatisticsCollector;
            LicenseUpdated += (sender, args) => beforeLicenseRefreshed();
        }

        public string Key => _options.LicenseKey;

        #endregion

        protected override void RemoveLicense(string key)
        {
            try
            {
                // Replaces the stored key with a new GUID formatted as 32 uppercase hex digits and
                // saves the options. Any exception from either step is swallowed.
                _options.LicenseKey = Guid.NewGuid().ToString("N").ToUpper();
                _options.WriteToRegistry();
            }
            catch
            {}
        } 
        
        #region ILicenseChecker implementation

        public override void UpdateLicense()
        {
            _licenseKey = _options.LicenseKey;
        
            _isLicenseKeyValid = CheckKey(_licenseKey).IsKeyValid;
            if (!_isInitialized)
            {
                _isInitialized = true;
            }
            OnLicenseUpdated();
            if (_options.PremiumPackActivated)
            {
                // The statistic is sent only on a change from activated to invalid. A pack that is
                // already inactive with a bad key sends nothing.
                if (!IsLicenseValid())
                {
                    _deactivationStatisticsCollector.SendMessage();
                }
            }
            _options.PremiumPackActivated = IsLicenseValid();
            if (_options.PremiumPackActivated)
            {
                Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.PremiumPackActivated);
            }
        }

        public override bool EnsureLicenseIsValid()
        {
            // Only the first call triggers an update. Later calls return the cached result even if
            // the stored key has since changed.
            if (!_isInitialized)
            {
                UpdateLicense();
            }
            return IsLicenseValid();
        }

        public override bool IsLicenseValid()
        {
            return _isLicenseKeyValid;
        }
        #endregion
    }
}
