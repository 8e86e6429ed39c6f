/*
 * Event with no data, reported as show_gold_purchase_form with label 2_prices_main_banner_install.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackShowPurchaseFromAdsEvent : IEvent
    {
    }
}
