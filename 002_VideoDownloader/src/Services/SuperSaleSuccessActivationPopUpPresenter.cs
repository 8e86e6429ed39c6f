/*
 * Shows the super-sale activation success popup as a dialog and closes it on request.
 */
using System;
using Common.Models;
using Common.Services;
using VideoDownloader.Views.Packs;
using Dravoto.CustomControls;

namespace VideoDownloader.Services
{
    public class SuperSaleSuccessActivationPopUpPresenter : IPresenter
    {
        private readonly Func<SuperSaleSuccessActivationPopUpView> _successPopupViewCreator;
        private NonRectWindow _window;

        public event EventHandler PopupShown;

        public SuperSaleSuccessActivationPopUpPresenter(
            Func<SuperSaleSuccessActivationPopUpView> successPopupViewCreator)
        {
            _successPopupViewCreator = successPopupViewCreator;
        }
        public void ShowIfNeeded()
        {
            // A new view is created on every call; a null factory or a null view means nothing is
            // shown.
            _window = _successPopupViewCreator?.Invoke();
            if (_window != null)
                DialogShowHelper.ShowWindowAsDialog(_window);
        }

        public void Close()
        {
            // Closes the window from the most recent ShowIfNeeded call.
            _window.Close();
        }
    }
}
