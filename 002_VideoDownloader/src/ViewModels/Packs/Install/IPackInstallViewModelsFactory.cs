/*
 * Contract for creating the three install-flow screens (start, wait, key entry) and exposing an
 * activation view model.
 */
using Common.ViewModels;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;

namespace VideoDownloader.ViewModels.Packs.Install
{
    public interface IPackInstallViewModelsFactory
    {
        ViewModelBase CreateStartingViewModel();
        ViewModelBase CreateWaitingViewModel();
        ViewModelBase CreateEnterKeyViewModel();
        ActivationViewModelBase ActivationViewModel { get; }
    }
}
