/*
 * Supplies the texts for the remove-branding subscription offer window. Every property reads the
 * same entry as the premium subscription provider except OfferTitle.
 */
namespace VideoDownloader.Services.TextProviders
{
    public class RemoveBrandingSubscriptionPackTextProvider : ISubscriptionPackTextProvider
    {
        /// <summary>
        /// The window title is the same entry the premium packs use.
        /// </summary>
        public string WindowTitle => DorteTra.WndNameInstallPremiumPack;
        /// <summary>
        /// This is the only text that differs from the premium subscription offer.
        /// </summary>
        public string OfferTitle => DorteTra.RemoveDravotoBrandingOfferTitle;

        public string FeaturesHeader => DorteTra.GetSuperFeatureText;
        public string FirstFeature => DorteTra.LblPremiumConvertionPackFirstFeature;
        public string SecondFeature => DorteTra.LblPremiumConvertionPackSecondFeature;
        public string ThirdFeature => DorteTra.LblPremiumConvertionPackThirdFeature;
        public string FourthFeature => DorteTra.LblPremiumConvertionPackFourthFeature;

        public string ChooseSubscriptionPlanMainPart => DorteTra.ChooseSubscriptionPlanTextFirstRow;
        public string ChooseSubscriptionPlanBoldPart => DorteTra.ChooseSubscriptionPlanTextSecondRow;

        public string ShortPeriodButtonTitle => DorteTra.OneMonthLabel;
        public string LongPeriodButtonTitle => DorteTra.SixMonthsLabel;
        public string UnlimitedPeriodButtonTitle => DorteTra.UnlimitedLabel;

        public string MonthBottomTitle => DorteTra.MonthText;
        public string OneTimeBottomTitle => DorteTra.OneTimePaymentText;
    }
}
