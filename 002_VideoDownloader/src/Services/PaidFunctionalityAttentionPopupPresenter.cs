/*
 * Shows and closes the remove-branding attention popup through the navigator. It uses one view
 * model, built in the constructor with this presenter, text and thumbnail providers, an analytics
 * sender and a screen-center start position.
 */
using System;
using Analytics;
using Common.Models;
using Common.Services;
using Monetization.Services;
using Monetization.ViewModels;

namespace VideoDownloader.Services
{
    public class PaidFunctionalityAttentionPopupPresenter : IPresenter
    {
        private readonly INavigator _navigator;
        private readonly IPaidFunctionalityAttentionPopupViewModel _viewModel;

        public PaidFunctionalityAttentionPopupPresenter(
            INavigator navigator, 
            IAnalytics analytics, 
            Action installRemoveBrandingPack)
        {
            _navigator = navigator;
            _viewModel = new PaidFunctionalityAttentionPopupViewModel(
                this, 
                new PaidFunctionalityAttentionPopupTextProvider(), 
                new PaidFunctionalityAttentionPopupThumbnailProvider(),
                new PaidFunctionalityAttentionPopupAnalyticsSender(analytics), 
                PaidFunctionalityAttentionPopupStartupLocation.Screencenter,
                installRemoveBrandingPack);
        }

        public event EventHandler PopupShown;

        public void ShowIfNeeded()
        {
            // Shows the popup unconditionally; PopupShown subscribers run before navigation, so
            // they are notified before the view opens.
            OnPopupShown();

            _navigator.NavigateTo(_viewModel);
        }

        public void Close()
        {
            // Closes the same view model instance that ShowIfNeeded opened.
            _navigator.CloseByInstance(_viewModel);
        }

        protected virtual void OnPopupShown()
        {
            PopupShown?.Invoke(this, EventArgs.Empty);
        }
    }
}
