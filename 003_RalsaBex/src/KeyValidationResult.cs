/*
 * Carries the outcome of checking one license key: the key itself plus flags for validity,
 * blacklisting, expiry and activation on another machine, all set by the constructor and left
 * writable afterward.
 */
namespace RalsaBex
{
    public class KeyValidationResult
    {
        public bool IsKeyValid
        {
            get; set;
        }

        public bool IsKeyBlackListed
        {
            get; set; 
        }

        public string Key
        {
            get; set;
        }

        public bool IsKeyExpired
        {
            get; set;
        }

        public bool IsKeyActivatedOnAnotherMachine
        {
            get; set;
        }

        /// <summary>
        /// Arguments map to the properties in their declaration order.
        /// </summary>
        public KeyValidationResult(bool isKeyValid, bool isKeyBlackListed, string key, bool isKeyExpired, bool isKeyActivatedOnAnotherMachine)
        {
            IsKeyValid = isKeyValid;
            IsKeyBlackListed = isKeyBlackListed;
            Key = key;
            IsKeyExpired = isKeyExpired;
            IsKeyActivatedOnAnotherMachine = isKeyActivatedOnAnotherMachine;
        }
    }
}
