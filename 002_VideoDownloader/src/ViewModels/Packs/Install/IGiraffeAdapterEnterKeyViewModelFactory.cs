/*
 * Builds the enter-key view model, given the install view-model factory for the current flow.
 */
using VideoDownloader.ViewModels.Packs.Factories;
using Common.ViewModels;

namespace VideoDownloader.ViewModels.Packs.Install
{
    public interface IGiraffeAdapterEnterKeyViewModelFactory
    {
        ViewModelBase CreateEnterKeyViewModel(IPackInstallViewModelsFactory packInstallViewModelsFactory);
    }
}
