/*
 * Internal contract for sending statistics when a purchase form is shown.
 */
namespace VideoDownloader.ViewModels.Packs.Install
{
    internal interface IShowPurchaseFormStatisticsSender
    {
        void SendShowPurchaseFormStatistics();
    }
}
