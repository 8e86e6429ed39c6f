/*
 * Builds the steps of a pack's install dialog around a factory that creates each step and holds
 * one shared activation view model. The main view model hands the factory a callback that sets
 * Current, which lets the starting step switch the window to the key-entry step. Both payment
 * commands and the key entry end at that shared activation view model: a payment is passed to
 * Activate, and a typed key is copied into its LicenseKey before AcceptLicence is called.
 * Subclasses of the starting step supply the payment objects and the statistics calls.
 */
using System;
using System.Windows.Input;
using Common.Commands;
using Common.Tools;
using Common.ViewModels;

namespace VideoDownloader.ViewModels.Packs.Factories
{
    /// <summary>
    /// The first step of a pack's install screens: pay by PayPal or by card, or enter a key
    /// already bought.
    /// </summary>
    public abstract class InstallPackStartingViewModel : ViewModelBase
    {
        private readonly IPackInstallViewModelsFactory _viewModelFactory;
        private readonly Action<ViewModelBase> _changeViewModel;
        private ICommand _payPalCommand;
        private ICommand _cardCommand;
        private ICommand _enterKeyCommand;

        protected InstallPackStartingViewModel(IPackInstallViewModelsFactory viewModelFactory, Action<ViewModelBase> changeViewModel)
        {
            _viewModelFactory = viewModelFactory;
            _changeViewModel = changeViewModel;
        }

        /// <summary>
        /// Each command is made on first use and then cached, so every binding gets the same
        /// instance. Statistics are sent before activation starts.
        /// </summary>
        public ICommand PayPalCommand => _payPalCommand ?? (_payPalCommand = new DelegateCommand(() =>
        {
            SendActivateStatistics();
            _viewModelFactory.ActivationViewModel.Activate(GetPayPalPayment());
        }));

        public ICommand CardCommand => _cardCommand ?? (_cardCommand = new DelegateCommand(() =>
        {
            SendActivateByCardStatistics();
            _viewModelFactory.ActivationViewModel.Activate(GetFastSpringPayment());
        }));

        /// <summary>
        /// This command does not activate anything. It swaps the window's current step to a new
        /// key-entry step through the callback.
        /// </summary>
        public ICommand EnterKeyCommand => _enterKeyCommand ?? (_enterKeyCommand = new DelegateCommand(() =>
        {
            SendInsertKeyStatistics();
            _changeViewModel(_viewModelFactory.CreateEnterKeyViewModel());
        }));

        protected abstract IWebPayment GetPayPalPayment();
        protected abstract IWebPayment GetFastSpringPayment();
        protected abstract void SendActivateStatistics();
        protected abstract void SendActivateByCardStatistics();
        protected abstract void SendInsertKeyStatistics();
    }

    /// <summary>
    /// The step where a key already bought is entered.
    /// </summary>
    public class InstallPackEnterKeyViewModel : ViewModelBase
    {
        private readonly IPackInstallViewModelsFactory _viewModelFactory;
        private ICommand _activateCommand;

        public InstallPackEnterKeyViewModel(IPackInstallViewModelsFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public string LicenseKey { get; set; }

        /// <summary>
        /// Enabled only for a non-blank key. The key is handed to the shared activation view model
        /// first, then AcceptLicence is called.
        /// </summary>
        public ICommand ActivateCommand => _activateCommand ?? (_activateCommand = new DelegateCommand(() =>
        {
            _viewModelFactory.ActivationViewModel.LicenseKey = LicenseKey;
            _viewModelFactory.ActivationViewModel.AcceptLicence();
        }, () => !string.IsNullOrWhiteSpace(LicenseKey)));
    }

    /// <summary>
    /// The window of a pack's install screens: it shows the current step and closes when the
    /// activation completes.
    /// </summary>
    public class InstallPackMainViewModel : ViewModelBase
    {
        private ViewModelBase _current;

        public InstallPackMainViewModel(Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> createInstallViewModelsFactory)
        {
            // The setter for Current is passed in as the callback, and the completion event is
            // hooked before the first step is shown.
            var factory = createInstallViewModelsFactory(step => Current = step);
            factory.ActivationViewModel.ActivationCompleted += (sender, e) => ActivationCompleted?.Invoke(sender, e);
            Current = factory.CreateStartingViewModel();
        }

        public event EventHandler ActivationCompleted;

        public ViewModelBase Current
        {
            get { return _current; }
            private set
            {
                _current = value;
                // The window title follows the current step's own Title; a null step gives a null
                // title.
                Title = value?.Title;
                OnPropertyChanged("Current");
            }
        }
    }
}
