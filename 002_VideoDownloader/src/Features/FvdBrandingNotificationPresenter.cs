/*
 * Shows a modal popup that offers removing branding. The popup is owned by the given window and
 * bound to a view model built from this presenter and the removal action. ShowIfNeeded makes a new
 * popup on every call and blocks until it closes. Close shuts the latest popup, so it works only
 * after ShowIfNeeded has run.
 */
using Common.Models;
using Common.Views;
using Dravoto.CustomControls;
using System;
using System.Windows;

namespace VideoDownloader.Features
{
    public class FvdBrandingNotificationPresenter : IPresenter
    {
        private readonly Window _owner;
        private readonly NotificationBrandingViewModel _viewModel;
        private NonRectWindow _window;

        public event EventHandler OnPopupShow;

        public FvdBrandingNotificationPresenter(Window owner,  Action startRemoveBrandingAction)
        {
            _owner = owner;
            _viewModel = new NotificationBrandingViewModel(this, startRemoveBrandingAction);
        }

        public void ShowIfNeeded()
        {
            _window = new RemoveBrandingNotificationPopupViewVer2 { Owner = _owner, DataContext = _viewModel };
            _window.ShowDialog();
        }

        public void Close()
        {
            _window.Close();
        }
        
        protected virtual void OnOnPopupShow()
        {
            if (OnPopupShow != null) OnPopupShow(this, EventArgs.Empty);
        }
    }
}
