using System;
using System.Windows;
using System.Diagnostics;
using GAnalytics;
using NLog;
using VideoDownloader.ViewModels.Packs.Install;
using VideoDownloader.Views;
using VideoDownloader.Views.Packs.Install;

namespace VideoDownloader.Monetization.Packs
{
    public abstract class BasePack : IPack
    {
        protected const string LearnMoreUrl = "http://www.vendor.example/packs/premium/";

        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        protected abstract string GetPackName();
        protected abstract IPackInstallViewModelsFactory GetPackInstallViewModelFactory(GAnalytics.GAnalytics.IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, Action<Common.ViewModels.ViewModelBase> setNextViewModel);
        
        public event EventHandler InstallComplete;

        /// <summary>
        /// Opens the configured page, or the built-in address when that setting is null, empty or
        /// whitespace.
        /// </summary>
        public void LearnMore()
        {
            // Failure to launch the browser is only logged, so calling this never throws.
            try
            {
                Process.Start(!String.IsNullOrWhiteSpace(DorteTra.PremiumLearnMoreUrl) ? DorteTra.PremiumLearnMoreUrl : LearnMoreUrl);
            }
            catch (Exception ex)
            {
                _logger.WarnException("LearnMore() exception ", ex);
            }
        }

        public void Install(GAnalytics.GAnalytics.IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, object owner = null)
        {
            // The factory is built lazily by the main view model, which supplies its own
            // screen-switching callback.
            Func<Action<Common.ViewModels.ViewModelBase>, IPackInstallViewModelsFactory> createInstallViewModelsFactory = (setNextViewModel) => GetPackInstallViewModelFactory(googleAnalyticsCategorizedCollector, setNextViewModel);

            try
            {
                ShowInstallDialog(createInstallViewModelsFactory, owner);
            }
            catch (Exception)
            {
                LearnMore();
            }

            // Raised after both success and failure, and also after the user simply closes the
            // dialog.
            OnInstallComplete(EventArgs.Empty);
        }

        protected virtual void ShowInstallDialog(Func<Action<Common.ViewModels.ViewModelBase>, IPackInstallViewModelsFactory> createInstallViewModelsFactory, object owner)
        {
            var installPackMainViewModel = new InstallPackMainViewModel(createInstallViewModelsFactory);

            // Falls back to the main window when owner is null or is not a Window.
            var installPackMainView = new InstallPackMainView { DataContext = installPackMainViewModel, Owner = owner is Window ? owner as Window : MainView._MainView };
            // Closes the dialog as soon as activation completes, ending the ShowDialog call below.
            installPackMainViewModel.ActivationCompleted += installPackMainView.CloseWindow;

            // Blocks until the window closes.
            installPackMainView.ShowDialog();
        }

        private void OnInstallComplete(EventArgs e)
        {
            if (InstallComplete != null)
                InstallComplete(null, e);
        }
    }
}
