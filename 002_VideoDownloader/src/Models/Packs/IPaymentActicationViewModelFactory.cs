/*
 * Creates a payment activation view model for a pack install flow.
 */
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;

namespace VideoDownloader.Models.Packs
{
    public interface IPaymentActicationViewModelFactory
    {
        PaymentActivationViewModel CreateViewModel();
    }
}
