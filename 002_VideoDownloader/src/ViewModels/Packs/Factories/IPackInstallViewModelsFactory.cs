/*
 * Builds the view models for installing a pack: a starting view model and an enter-key view model
 * through Create methods, plus an activation view model exposed as a property.
 */
using Common.ViewModels;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;

namespace VideoDownloader.ViewModels.Packs.Factories
{
    public interface IPackInstallViewModelsFactory
    {
        Common.ViewModels.ViewModelBase CreateStartingViewModel();
        Common.ViewModels.ViewModelBase CreateEnterKeyViewModel();
        ActivationViewModelBase ActivationViewModel { get; }
    }
}
