/*
 * Supplies the texts for the remove-branding trial offer window, reading each from the shared text
 * class every time it is accessed.
 */
namespace VideoDownloader.Services.TextProviders
{
    public class RemoveBrandingTrialPackTextProvider : ITrialPackTextProvider
    {
        public string WindowTitle => DorteTra.WndNameInstallPremiumPack;
        public string OfferTitle => DorteTra.RemoveBrandingTrialPackOfferTitle;

        public string OfferDescriptionMainPart => DorteTra.RemoveBrandingTrialPackOfferDescriptionMainPart;
        public string OfferDescriptionHighlightedPart => DorteTra.RemoveBrandingTrialPackOfferDescriptionHighlightedPart;

        public string OfferAdvertisingSlogan => DorteTra.RemoveBrandingTrialPackOfferAdvertisingSlogan;

        public string FeaturesHeader => DorteTra.RemoveBrandingTrialPackFeaturesHeader;
        /// <summary>
        /// The feature slots use the same entries and order as the premium trial provider: first,
        /// third, fourth, then second.
        /// </summary>
        public string FirstFeature => DorteTra.LblPremiumPackFirstFeature;
        public string SecondFeature => DorteTra.LblPremiumPackThirdFeature;
        public string ThirdFeature => DorteTra.LblPremiumPackFourthFeature;
        public string FourthFeature => DorteTra.LblPremiumPackSecondFeature;
    }
}
