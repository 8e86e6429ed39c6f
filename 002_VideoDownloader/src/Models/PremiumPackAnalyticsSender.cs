/*
 * Implements the same premium-pack analytics interface as the conversion sender, but uses the
 * "Premium Pack" category and "premium_" action names, so events from this sender differ from the
 * conversion ones.
 */
using GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;

namespace VideoDownloader.Models
{
    public class PremiumPackAnalyticsSender : IPremiumPackAnalyticsSender
    {
        private readonly AnalyticsCollectorBase _analyticsCollector;
        public PremiumPackAnalyticsSender(
            AnalyticsCollectorBase analyticsCollector)
        {
            _analyticsCollector = analyticsCollector;
        }

        public void SendShowPurchaseForm(string label)
        {
            _analyticsCollector.Send(new EventHit("Premium Pack",
                "show_purchase_form",
                label));
        }

        public void SendOneYearChoise(string paymentMethod)
        {
            // The payment method is sent as the event label, and the action name marks which price
            // option was picked.
            _analyticsCollector.Send(new EventHit("Premium Pack", "premium_9_price_selected", paymentMethod));
        }

        public void SendUnlimitedChoise(string paymentMethod)
        {
            _analyticsCollector.Send(new EventHit("Premium Pack", "premium_19_price_selected", paymentMethod));
        }
    }
}
