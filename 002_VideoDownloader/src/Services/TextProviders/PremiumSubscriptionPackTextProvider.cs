/*
 * Supplies the texts for the premium subscription offer window, reading each from the shared text
 * class every time it is accessed.
 */
namespace VideoDownloader.Services.TextProviders
{
    public class PremiumSubscriptionPackTextProvider : ISubscriptionPackTextProvider
    {
        public string WindowTitle => DorteTra.WndNameInstallPremiumPack;
        public string OfferTitle => DorteTra.TbBuyPremiumPack;

        /// <summary>
        /// The header and the four feature texts are the same entries the remove-branding
        /// subscription provider uses.
        /// </summary>
        public string FeaturesHeader => DorteTra.GetSuperFeatureText;
        public string FirstFeature => DorteTra.LblPremiumConvertionPackFirstFeature;
        public string SecondFeature => DorteTra.LblPremiumConvertionPackSecondFeature;
        public string ThirdFeature => DorteTra.LblPremiumConvertionPackThirdFeature;
        public string FourthFeature => DorteTra.LblPremiumConvertionPackFourthFeature;

        public string ChooseSubscriptionPlanMainPart => DorteTra.ChooseSubscriptionPlanTextFirstRow;
        public string ChooseSubscriptionPlanBoldPart => DorteTra.ChooseSubscriptionPlanTextSecondRow;

        /// <summary>
        /// The three button titles and the two bottom titles match the remove-branding subscription
        /// provider as well.
        /// </summary>
        public string ShortPeriodButtonTitle => DorteTra.OneMonthLabel;
        public string LongPeriodButtonTitle => DorteTra.SixMonthsLabel;
        public string UnlimitedPeriodButtonTitle => DorteTra.UnlimitedLabel;

        public string MonthBottomTitle => DorteTra.MonthText;
        public string OneTimeBottomTitle => DorteTra.OneTimePaymentText;
    }
}
