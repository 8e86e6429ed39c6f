/*
 * Builds the enter-key view model for the adapted pack install flow. It fills the view model with
 * dependencies fixed at construction plus the view-model factory passed in on each call.
 */
using System;
using Common.Tools;
using Common.ViewModels;
using RalsaBex;
using GAnalytics;
using VideoDownloader.ViewModels.Packs.Factories;
using VideoDownloader.ViewModels.Packs.Install;

namespace VideoDownloader.Models.Packs
{
    public class GiraffeAdapterEnterKeyViewModelFactory : IGiraffeAdapterEnterKeyViewModelFactory 
    {
        /// <summary>
        /// Set per install flow: GiraffeDiscountPackAdapter creates this factory with its own
        /// setNextViewModel callback each time it builds view-model factories.
        /// </summary>
        private readonly Action<ViewModelBase> _changeViewModel;
        private readonly IProcessStarter _processStarter;
        private readonly AnalyticsCollectorBase _statisticsCollector;
        private readonly IOptions _options;
        private readonly string _enterKeyViewTitle;
        
        public GiraffeAdapterEnterKeyViewModelFactory(Action<ViewModelBase> changeViewModel, 
            IProcessStarter processStarter, 
            AnalyticsCollectorBase statisticsCollector,
            IOptions options,
            string enterKeyViewTitle)
        {
            _changeViewModel = changeViewModel;
            _processStarter = processStarter;
            _statisticsCollector = statisticsCollector;
            _options = options;
            _enterKeyViewTitle = enterKeyViewTitle;
        }

        public ViewModelBase CreateEnterKeyViewModel(IPackInstallViewModelsFactory packInstallViewModelsFactory)
        {
            // The title is set through the initializer, which runs after the constructor, so it
            // replaces any title the view model's constructor assigns.
            var vm = new InstallPackEnterKeyViewModel(packInstallViewModelsFactory, _changeViewModel, _processStarter, _statisticsCollector, _options) {
                Title = _enterKeyViewTitle
            };
            return vm;
        }
    }
}
