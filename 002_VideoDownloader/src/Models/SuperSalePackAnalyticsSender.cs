/*
 * Sends three fixed analytics events under the "Super Sale" category: the purchase form shown, a
 * payment choice carrying the caller's label, and the main-window banner shown. Each call sends
 * one hit at once through the collector.
 */
using GAnalytics;
using GAnalytics.Parameters.Events;

namespace VideoDownloader.Models
{
    public class SuperSalePackAnalyticsSender : ISuperSalePackAnalyticsSender
    {
        private readonly AnalyticsCollectorBase _analyticsCollector;

        public SuperSalePackAnalyticsSender(AnalyticsCollectorBase analyticsCollector)
        {
            _analyticsCollector = analyticsCollector;
        }

        public void SendShowPurchaseForm()
        {
            _analyticsCollector.Send(new EventHit("Super Sale", "show_purchase_form"));
        }
        
        public void SendPurchaseChoise(string label)
        {
            _analyticsCollector.Send(new EventHit("Super Sale", "pay_selected", label));
        }

        public void SendBannerOnMainWindowShown()
        {
            _analyticsCollector.Send(new EventHit("Super Sale", "show_banner"));
        }
    }
}
