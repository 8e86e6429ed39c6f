using System.Windows.Input;
using Common.Commands;
using Common.Models;
using Common.Monetization;
using Common.Services;
using Common.Tools;

namespace VideoDownloader.ViewModels.PremiumPackActivationViewModels
{
    /// <summary>
    /// The super-sale pack's activation: the payment's link opens in the browser; afterwards the
    /// payment server is asked, by the mail address paid with, for the key bought, and the key is
    /// set like one the user enters. The pack costs what the user gives, at least the minimal
    /// donation.
    /// </summary>
    public class PaymentActivationViewModelSuperSalePack : ActivationViewModelBase
    {
        private readonly IProcessStarter _processStarter;
        private readonly IPackPaymentChecker _paymentChecker;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly ILicenseKeySetter _licenseKeySetter;
        private readonly IPresenter _successPopupPresenter;
        private ICommand _checkPaymentCommand;
        private bool _isPaymentNotFound;

        public PaymentActivationViewModelSuperSalePack(IProcessStarter processStarter, int minimalDonateInDollars,
            IPackPaymentChecker paymentChecker, IKeyActivationStatisticsSender keyActivationStatisticsSender,
            ILicenseKeySetter licenseKeySetter, IPresenter successPopupPresenter)
        {
            _processStarter = processStarter;
            MinimalDonateInDollars = minimalDonateInDollars;
            _paymentChecker = paymentChecker;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _licenseKeySetter = licenseKeySetter;
            _successPopupPresenter = successPopupPresenter;
        }

        public int MinimalDonateInDollars { get; }

        public string Mail { get; set; }

        /// <summary>
        /// The payment server knows no payment of the mail address given.
        /// </summary>
        public bool IsPaymentNotFound
        {
            get { return _isPaymentNotFound; }
            private set
            {
                if (value == _isPaymentNotFound) return;
                _isPaymentNotFound = value;
                OnPropertyChanged("IsPaymentNotFound");
            }
        }

        public ICommand CheckPaymentCommand => _checkPaymentCommand ?? (_checkPaymentCommand = new DelegateCommand(CheckPayment));

        public override void Activate(IWebPayment webPayment)
        {
            _processStarter.Start(webPayment.GenerateLink());
        }

        public override void AcceptLicence()
        {
            _licenseKeySetter.SetLicenseKey(LicenseKey);
            _keyActivationStatisticsSender.Send(LicenseKey, true);
            _successPopupPresenter.ShowIfNeeded();
            OnActivationCompleted();
        }

        private void CheckPayment()
        {
            var key = _paymentChecker.CheckPayment(Mail ?? string.Empty);
            IsPaymentNotFound = key == null;
            if (key == null) return;
            LicenseKey = key;
            AcceptLicence();
        }
    }
}
