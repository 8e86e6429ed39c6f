/*
 * Supplies the texts for the premium trial offer window, reading each from the shared text class
 * every time it is accessed.
 */
namespace VideoDownloader.Services.TextProviders
{
    public class PremiumTrialPackTextProvider : ITrialPackTextProvider
    {
        public string WindowTitle => DorteTra.WndNameInstallPremiumPack;
        public string OfferTitle => DorteTra.PremiumTrialPackOfferTitle;

        public string OfferDescriptionMainPart => DorteTra.PremiumTrialPackOfferDescriptionMainPart;
        public string OfferDescriptionHighlightedPart => DorteTra.PremiumTrialPackOfferDescriptionHighlightedPart;

        public string OfferAdvertisingSlogan => DorteTra.PremiumTrialPackOfferAdvertisingSlogan;

        public string FeaturesHeader => DorteTra.PremiumTrialPackFeaturesHeader;
        /// <summary>
        /// The four feature slots take the premium pack entries numbered first, third, fourth and
        /// second, in that order.
        /// </summary>
        public string FirstFeature => DorteTra.LblPremiumPackFirstFeature;
        public string SecondFeature => DorteTra.LblPremiumPackThirdFeature;
        public string ThirdFeature => DorteTra.LblPremiumPackFourthFeature;
        public string FourthFeature => DorteTra.LblPremiumPackSecondFeature;
    }
}
