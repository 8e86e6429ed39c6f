/*
 * Creates the text provider for the key activation window and fills it with strings from the
 * DorteTra and Monetization resources.
 */
using System;
using Monetization.Services;
using Monetization.Services.TextProviders;
using Monetization.Resources;

namespace VideoDownloader.Services
{
    public class AlreadyHaveKeyTextProvidersFactory : IAlreadyHaveKeyTextProvidersFactory
    {
        /// <summary>
        /// Only NotEmptyKeyTextProvider is handled; any other value falls through to the throw.
        /// </summary>
        public IAlreadyHaveKeyTextProvider Create(AlreadyHaveKeyTextProviderType type)
        {
            if (type == AlreadyHaveKeyTextProviderType.NotEmptyKeyTextProvider)
            {
                // The arguments are positional, so their order must match the
                // AlreadyHaveKeyTextProvider constructor: title, empty-key, thank-you,
                // illegal-key, already-activated, activated-on-this-PC, wrong-key instructions,
                // key-or-email prompt, then expired text.
                return new AlreadyHaveKeyTextProvider(
                    DorteTra.ActivateKeyWindowTitle,
                    DorteTra.ActivateKeyWindowEmptyKeyMessage,
                    DorteTra.ActivateKeyWindowThankYouMessage,
                    global::Monetization.Resources.Monetization.IllegalKeyMessage,
                    global::Monetization.Resources.Monetization.AlreadyActivatedKeyMessage,
                    DorteTra.ActivateKeyWindowKeyAlreadyActivatedOnThisPcMessage,
                    DorteTra.ActivateKeyWindowWrongKeyInstructionsMessage,
                    global::Monetization.Resources.Monetization.EnterKeyOrEmailMessage,
                    global::Monetization.Resources.Monetization.KeyHasExpiredText);
            }
            // The exception carries the parameter name and the rejected value.
            throw new ArgumentOutOfRangeException("type", type, null);
        }
    }
}
