/*
 * Supplies the texts of the sales windows: key-validation answers, the texts of the window for a
 * key already bought, the activated-pack notice, the sales forms' titles with the pack names used
 * in events, and the premium pack's feature lines. Most of the text comes from the
 * Resources.Monetization properties, read afresh on each get. The thank-you text and the
 * already-have-key texts are passed in by the caller.
 */
using System.Collections.Generic;
using Common.Tools.License;

namespace Monetization.Services.TextProviders
{
    /// <summary>
    /// What the key entry of a sales form says of a key.
    /// </summary>
    public class KeyValidationTextProvider
    {
        private readonly string _thanks;

        public KeyValidationTextProvider(string thanks)
        {
            // Returned as given for a valid key, even when it is null.
            _thanks = thanks;
        }

        /// <summary>
        /// The checks run in this order, so the first true flag wins. A result marked both valid
        /// and expired gets the thanks, and one marked both activated elsewhere and expired gets
        /// the activated-elsewhere message. A result with no flag set gets the invalid-key message.
        /// </summary>
        public string GetText(RalsaBex.KeyValidationResult result)
        {
            if (result.IsKeyValid) return _thanks;
            if (result.IsKeyActivatedOnAnotherMachine) return Resources.Monetization.AlreadyActivatedKeyMessage;
            if (result.IsKeyExpired) return Resources.Monetization.KeyHasExpiredText;
            return Resources.Monetization.IllegalKeyMessage;
        }
    }

    /// <summary>
    /// Its single member is the only type a factory can be asked for here.
    /// </summary>
    public enum AlreadyHaveKeyTextProviderType
    {
        NotEmptyKeyTextProvider
    }

    public interface IAlreadyHaveKeyTextProvidersFactory
    {
        IAlreadyHaveKeyTextProvider Create(AlreadyHaveKeyTextProviderType type);
    }

    public interface IAlreadyHaveKeyTextProvider
    {
        string Title { get; }
        string EmptyKeyMessage { get; }
        string ThankYouMessage { get; }
        string IllegalKeyMessage { get; }
        string AlreadyActivatedKeyMessage { get; }
        string KeyAlreadyActivatedOnThisPcMessage { get; }
        string WrongKeyInstructionsMessage { get; }
        string EnterKeyOrEmailMessage { get; }
        string KeyHasExpiredText { get; }
    }

    /// <summary>
    /// The texts of the window where a key already bought is entered.
    /// </summary>
    public class AlreadyHaveKeyTextProvider : IAlreadyHaveKeyTextProvider
    {
        /// <summary>
        /// Values are stored once, unchecked, and every property is read-only, so an instance never
        /// changes after construction.
        /// </summary>
        public AlreadyHaveKeyTextProvider(string title, string emptyKeyMessage, string thankYouMessage, string illegalKeyMessage,
            string alreadyActivatedKeyMessage, string keyAlreadyActivatedOnThisPcMessage, string wrongKeyInstructionsMessage,
            string enterKeyOrEmailMessage, string keyHasExpiredText)
        {
            Title = title;
            EmptyKeyMessage = emptyKeyMessage;
            ThankYouMessage = thankYouMessage;
            IllegalKeyMessage = illegalKeyMessage;
            AlreadyActivatedKeyMessage = alreadyActivatedKeyMessage;
            KeyAlreadyActivatedOnThisPcMessage = keyAlreadyActivatedOnThisPcMessage;
            WrongKeyInstructionsMessage = wrongKeyInstructionsMessage;
            EnterKeyOrEmailMessage = enterKeyOrEmailMessage;
            KeyHasExpiredText = keyHasExpiredText;
        }

        public string Title { get; }
        public string EmptyKeyMessage { get; }
        public string ThankYouMessage { get; }
        public string IllegalKeyMessage { get; }
        public string AlreadyActivatedKeyMessage { get; }
        public string KeyAlreadyActivatedOnThisPcMessage { get; }
        public string WrongKeyInstructionsMessage { get; }
        public string EnterKeyOrEmailMessage { get; }
        public string KeyHasExpiredText { get; }
    }
}

namespace Monetization.Services.TextProviders.PackInstalled
{
    /// <summary>
    /// The notice once a pack is activated.
    /// </summary>
    public interface IPackInstalledTextProvider
    {
        string Title { get; }
        string Text { get; }
    }

    public class PremiumPackInstalledTextProvider : IPackInstalledTextProvider
    {
        /// <summary>
        /// Read from the resources on each get rather than held in a field.
        /// </summary>
        public string Title => Resources.Monetization.PackInstalledTitle;
        public string Text => Resources.Monetization.PackInstalledText;
    }
}

namespace Monetization.Services.TextProviders.PackForms
{
    /// <summary>
    /// A sales form's title and the pack's name in the sales events.
    /// </summary>
    public interface IPackFormsTextProvider
    {
        string Title { get; }
        string PackName { get; }
    }

    public class PremiumPackFormsTextProvider : IPackFormsTextProvider
    {
        public string Title => Resources.Monetization.PremiumPackTitle;
        /// <summary>
        /// The pack names are lower-case identifiers for the sales events, not display text;
        /// changing one changes what the events record.
        /// </summary>
        public string PackName => "premium";
    }

    public class PremiumConversionPackFormsTextProvider : IPackFormsTextProvider
    {
        public string Title => Resources.Monetization.PremiumConversionPackTitle;
        public string PackName => "premium_conversion";
    }

    public class FvdRemoveBrandingPackFormsTextProvider : IPackFormsTextProvider
    {
        public string Title => Resources.Monetization.RemoveBrandingPackTitle;
        public string PackName => "remove_branding";
    }
}

namespace Monetization.Services.TextProviders.PackFeatures
{
    /// <summary>
    /// What a pack gives, a line each.
    /// </summary>
    public class PremiumPackFeaturesTextProvider
    {
        /// <summary>
        /// Each get builds a new array, so a caller that casts the sequence back and changes it
        /// cannot affect the next read.
        /// </summary>
        public IEnumerable<string> Features => new[]
        {
            "Unlimited download speed", "Several downloads at once", "Videos of any length", "No logo on converted videos"
        };
    }
}
