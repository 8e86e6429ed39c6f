using System;
using Common.Tools;
using Common.ViewModels;

namespace VideoDownloader.ViewModels.PremiumPackActivationViewModels
{
    /// <summary>
    /// The activation behind a pack's install screens: a payment opened, then the key that comes
    /// of it (or that the user enters) accepted.
    /// </summary>
    public abstract class ActivationViewModelBase : ViewModelBase, IPackActivation
    {
        private string _licenseKey = string.Empty;

        public string LicenseKey
        {
            get { return _licenseKey; }
            set
            {
                if (value == _licenseKey) return;
                _licenseKey = value;
                OnPropertyChanged("LicenseKey");
            }
        }

        public event EventHandler ActivationCompleted;

        public abstract void Activate(IWebPayment webPayment);

        public abstract void AcceptLicence();

        protected void OnActivationCompleted()
        {
            ActivationCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
