/*
 * Holds the library's fixed English sales texts as static read-only properties. The key-entry and
 * pack text providers read them on each access instead of copying them.
 */
namespace Monetization.Resources
{
    /// <summary>
    /// The library's sales texts.
    /// </summary>
    public static class Monetization
    {
        /// <summary>
        /// These four key messages are what KeyValidationTextProvider returns for a rejected key,
        /// chosen by the reason the result gives.
        /// </summary>
        public static string IllegalKeyMessage => "This key is not valid.";
        public static string AlreadyActivatedKeyMessage => "This key is already activated on another computer.";
        public static string EnterKeyOrEmailMessage => "Enter your key or the e-mail address you paid with.";
        public static string KeyHasExpiredText => "This key has expired.";
        public static string PremiumPackTitle => "Premium Pack";
        public static string PremiumConversionPackTitle => "Convert to every format";
        public static string RemoveBrandingPackTitle => "Download without the logo";
        public static string PackInstalledTitle => "Thank you!";
        public static string PackInstalledText => "The pack is activated.";
        public static string OneYear => "One year";
        public static string Unlimited => "Unlimited";
    }
}
