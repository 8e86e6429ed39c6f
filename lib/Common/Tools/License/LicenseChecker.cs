using Common.Tools.LicenseValidation;
using Common.Tools.LicenseValidation.LocalBannedKeyStorage;
using RalsaBex;

namespace Common.Tools.License
{
    public interface ILicenseChecker
    {
        KeyValidationResult CheckKey(string key);
    }

    /// <summary>
    /// Checks a key for one product: its form offline, the local ban list, then the activation
    /// server's answer.
    /// </summary>
    public class LicenseChecker : ILicenseChecker
    {
        private readonly IValidator _validator;
        private readonly ILicenceStatusChecker _licenceStatusChecker;
        private readonly LocalBanKeyChecker _localBanKeyChecker;
        private readonly string _product;
        private readonly LicenseInvalidConditionManyPc _licenseInvalidCondition;

        public LicenseChecker(IValidator validator, ILicenceStatusChecker licenceStatusChecker, LocalBanKeyChecker localBanKeyChecker,
            string product, LicenseInvalidConditionManyPc licenseInvalidCondition)
        {
            _validator = validator;
            _licenceStatusChecker = licenceStatusChecker;
            _localBanKeyChecker = localBanKeyChecker;
            _product = product;
            _licenseInvalidCondition = licenseInvalidCondition;
        }

        /// <summary>
        /// The status service is called only for a key the validator passes and the local ban list
        /// does not hold. The key is valid only when the server answers that it is activated, not
        /// banned, and the invalid condition does not hold.
        /// </summary>
        public KeyValidationResult CheckKey(string key)
        {
            if (!_validator.Check(key))
            {
                // A key rejected by the validator is reported as neither valid nor banned.
                return new KeyValidationResult(false, false, key, false, false);
            }
            if (!_localBanKeyChecker.KeyIsNotInBlackList(key))
            {
                return new KeyValidationResult(false, true, key, false, false);
            }
            ActivationValidatorResponseModel licenseStatus = _licenceStatusChecker.GetLicenceStatus(key, _product);
            bool isValid = licenseStatus.IsActivated && !licenseStatus.IsBanned && !_licenseInvalidCondition.IsInvalid(licenseStatus);
            return new KeyValidationResult(isValid, licenseStatus.IsBanned, key, false, licenseStatus.ActivatedOnAnotherMachine);
        }
    }
}
