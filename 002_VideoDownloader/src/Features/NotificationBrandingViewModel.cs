/*
 * View model for a branding notice whose three commands all close the presenter; only the
 * remove-branding command then starts the removal action handed in by the caller.
 */
using System;
using System.Windows.Input;
using Common.Commands;
using Common.Models;
using Common.ViewModels;
using RalsaBex;

namespace VideoDownloader.Features {
    public class NotificationBrandingViewModel : ViewModelBase
    {
        /// <summary>
        /// Each command is created lazily on first read and cached in its field, so every later
        /// read returns the same instance.
        /// </summary>
        private ICommand _removeBrandingCommand;
        private ICommand _continueCommand;
        private ICommand _closeCommand;
	    private readonly IPresenter _presenter;
        private readonly Action _startRemoveBrandingAction;


        public NotificationBrandingViewModel(IPresenter presenter, Action startRemoveBrandingAction)
        {
            _presenter = presenter;
            _startRemoveBrandingAction = startRemoveBrandingAction;
        }
        
        public ICommand RemoveBrandingCommand
        {
			get { return _removeBrandingCommand ?? (_removeBrandingCommand = new DelegateCommand(RemoveBrandingCommandExecute)); }
        }

        public ICommand ContinueCommand
        {
			get { return _continueCommand ?? (_continueCommand = new DelegateCommand(ContinueCommandExecute)); }
        }

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new DelegateCommand(OnClosing)); }
        }

        private void OnClosing()
        {
            _presenter.Close();
        }

        private void ContinueCommandExecute()
        {
            _presenter.Close();
        }

        private void RemoveBrandingCommandExecute()
        {
            // Close comes first so the removal action starts with this notice already dismissed;
            // swapping the order would run it while the notice is still open.
            _presenter.Close();
            _startRemoveBrandingAction.Invoke();
        }
    }
}
