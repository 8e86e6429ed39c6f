/*
 * Contract for reporting purchase-form views and which plan and payment method a user chose.
 */
namespace VideoDownloader.Models
{
    public interface IPremiumPackAnalyticsSender
    {
        void SendShowPurchaseForm(string label);

        void SendOneYearChoise(string paymentMethod);

        void SendUnlimitedChoise(string paymentMethod);
    }
}
