/*
 * Sends analytics events under the "Premium Conversion" category: one when the purchase form is
 * shown and one for each of the two price choices, passing the label or payment method through as
 * the event label.
 */
using GAnalytics;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;

namespace VideoDownloader.Models
{
    class PremiumConvertionPackAnalyticsSender : IPremiumPackAnalyticsSender
    {
        private readonly AnalyticsCollectorBase _analyticsCollector;

        public PremiumConvertionPackAnalyticsSender(
            AnalyticsCollectorBase analyticsCollector)
        {
            _analyticsCollector = analyticsCollector;
        }

        public void SendShowPurchaseForm(string label)
        {
            _analyticsCollector.Send(new EventHit("Premium Conversion",
                "show_purchase_form",
                label));
        }

        public void SendOneYearChoise(string paymentMethod)
        {
            // The action name tells the one-year choice from the unlimited choice; the payment
            // method only travels as the label.
            _analyticsCollector.Send(new EventHit("Premium Conversion", "conversion_9_price_selected", paymentMethod));
        }

        public void SendUnlimitedChoise(string paymentMethod)
        {
            _analyticsCollector.Send(new EventHit("Premium Conversion", "conversion_19_price_selected", paymentMethod));
        }
    }
}
