/*
 * Reports two super-sale events: purchase form shown, payment method chosen.
 */
namespace VideoDownloader.Models
{
    interface ISuperSalePackAnalyticsSender
    {
        void SendShowPurchaseForm();
        void SendPurchaseChoise(string paymentMethod);
    }
}
