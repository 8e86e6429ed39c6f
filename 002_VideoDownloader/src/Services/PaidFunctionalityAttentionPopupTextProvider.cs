/*
 * Supplies the attention popup's header, subheader and both button labels from DorteTra resources.
 */
using Monetization.Resources;
using Monetization.Services;

namespace VideoDownloader.Services
{
    public class PaidFunctionalityAttentionPopupTextProvider : IPaidFunctionalityAttentionPopupTextProvider
    {
        /// <summary>
        /// Each property reads its resource on every access rather than storing it.
        /// </summary>
        public string Header => DorteTra.RemoveBrandingAttentionPopupHeader;

        public string Subheader => DorteTra.RemoveBrandingAttentionPopupSubheader;

        public string ActionWithLogoButtonText => DorteTra.RemoveBrandingAttentionPopupContinueWithLogo;

        public string ActionWithoutLogoButtonText => DorteTra.RemoveBrandingAttentionPopupDownloadWithoutLogo;
    }
}
