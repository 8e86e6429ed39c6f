using System;
using Common.Models;
using Common.Services;
using VideoDownloader.Views.Packs;
using Dravoto.CustomControls;

namespace VideoDownloader.Services
{
    /// <summary>
    /// Shows the super-sale activation success view as a dialog.
    /// </summary>
    public class SuperSaleSuccesActivationPopUpPresenter : IPresenter
    {
        private readonly Func<SuperSaleSuccessActivationPopUpView> _superSaleNotificationPopupViewCreator;
        private NonRectWindow _window;

        public event EventHandler PopupShown;

        public SuperSaleSuccesActivationPopUpPresenter(
            Func<SuperSaleSuccessActivationPopUpView> superSaleNotificationPopupViewCreator)
        {
            _superSaleNotificationPopupViewCreator = superSaleNotificationPopupViewCreator;
        }
        public void ShowIfNeeded()
        {
            // A null factory, or a factory that returns null, means nothing is shown.
            _window = _superSaleNotificationPopupViewCreator?.Invoke();
            if (_window != null)
                DialogShowHelper.ShowWindowAsDialog(_window);
        }

        public void Close()
        {
            _window.Close();
        }
    }
}
