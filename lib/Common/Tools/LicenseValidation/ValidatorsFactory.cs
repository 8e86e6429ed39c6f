using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Tools.LicenseValidation
{
    /// <summary>
    /// Offline key validators. Neither the code nor its texts show what a premium pack or a super
    /// sale key looks like, so both validators reject only malformed input: an empty key, or one
    /// with spaces or control characters in it. Whether a key is real is the activation server's
    /// answer.
    /// </summary>
    public static class ValidatorsFactory
    {
        public static IValidator CreatePremiumPackKeyValidator()
        {
            return new Validator(IsWellFormed);
        }

        public static IValidator CreateSuperSalePackKeyValidator()
        {
            return new Validator(IsWellFormed);
        }

        /// <summary>
        /// Passes a key that any of the validators passes.
        /// </summary>
        public static IValidator CreateValidatorsCollection(params IValidator[] validators)
        {
            return new Validator(key => validators.Any(validator => validator.Check(key)));
        }

        /// <summary>
        /// Passes a key that any of the validators passes; each validator is named for its pack.
        /// </summary>
        public static IValidator CreateCompositeValidator(Dictionary<IValidator, string> namedValidators)
        {
            return CreateValidatorsCollection(namedValidators.Keys.ToArray());
        }

        private static bool IsWellFormed(string key)
        {
            return !string.IsNullOrEmpty(key) && !key.Any(c => char.IsWhiteSpace(c) || char.IsControl(c));
        }

        private class Validator : IValidator
        {
            private readonly Func<string, bool> _check;

            public Validator(Func<string, bool> check)
            {
                _check = check;
            }

            public bool Check(string key)
            {
                return _check(key);
            }
        }
    }
}
