/*
 * Adds one-year and unlimited payment selection callbacks to the payment factory.
 */
using Common.Monetization;

namespace VideoDownloader.Services
{
    public interface ITwoPricesPaymentProvider : IPaymentFactory
    {
        void OneYearPaymentSelected();
        void UnlimitedPaymentSelected();
    }
}
