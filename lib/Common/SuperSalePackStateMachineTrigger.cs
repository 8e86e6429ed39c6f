namespace Common
{
    /// <summary>
    /// The steps of the super-sale funnel, from the banner to the purchase window.
    /// </summary>
    public enum SuperSalePackStateMachineTrigger
    {
        SuperSaleBannerOnMainWindowShown,
        UserClickedBannerOnMainPage,
        PremiumPackPurchaseFormShown,
        UserClickedPayPalOneYearButtonOnTwoPricesWindow,
        UserClickedCardOneYearButtonOnTwoPricesWindow,
        UserClickedCloseOnTwoPricesWindow,
        DisplayClicked,
        Install
    }

    public interface ISuperSalePackStateMachine
    {
        void Fire(SuperSalePackStateMachineTrigger trigger);
    }
}
