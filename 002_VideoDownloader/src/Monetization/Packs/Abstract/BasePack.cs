/*
 * Shared install flow for purchasable packs. A subclass supplies a function that builds the
 * view-model factory, and InstallInternal shows a modal install window driven by it, then reports
 * the outcome through two events.
 */
using System;
using Common.Models.Packs;
using Common.ViewModels;
using VideoDownloader.ViewModels.Packs.Factories;
using VideoDownloader.ViewModels.Packs.Install;
using VideoDownloader.Views.Packs.Install;
using MainView = VideoDownloader.Views.MainView;
using Window = System.Windows.Window;

namespace VideoDownloader.Monetization.Packs.Abstract
{
    public abstract class BasePack : IPack
    {
        public event EventHandler InstallComplete;
        public event Action InstallFailed;

        public abstract Uri PackSiteUri { get; }
        public abstract void Install(string eventSource, object owner = null);

        protected abstract Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(string eventSource);

        protected virtual void ShowInstallDialog(Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> createInstallViewModelsFactory, object owner)
        {
            var mainViewModel = new InstallPackMainViewModel(createInstallViewModelsFactory);
            // The window's owner is the given owner when that is a Window, otherwise the current
            // main view.
            var mainView = new InstallPackMainView
            {
                DataContext = mainViewModel,
                Owner = (owner as Window) ?? MainView.Current
            };
            // The window closes itself once activation completes; ShowDialog blocks until then or
            // until the window is closed some other way.
            mainViewModel.ActivationCompleted += mainView.CloseWindow;
            mainView.ShowDialog();
        }

        protected void InstallInternal(Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> createInstallViewModelsFactory, object owner)
        {
            try
            {
                ShowInstallDialog(createInstallViewModelsFactory, owner);
            }
            catch
            {
                // An exception from the dialog is swallowed once InstallFailed is raised.
                // InstallComplete still follows, with a null sender, whether or not the install
                // failed.
                InstallFailed?.Invoke();
            }

            InstallComplete?.Invoke(null, EventArgs.Empty);
        }
    }
}
