using Common.ViewModels;
using Monetization.Wizards.Downloader;
using RalsaBex;
using VideoDownloader.Models.PremiumSpeed;

namespace VideoDownloader.CustomControls
{
    /// <summary>
    /// A speed of the speed pickers, by its name in the list ("Unlimited", "4096", ...); a premium
    /// speed is marked for a new user without the premium pack.
    /// </summary>
    public class SpeedViewModel : ViewModelBase
    {
        private bool _isPremium;

        public SpeedViewModel(IOptions options, string name, bool isNewUser)
        {
            Name = name;
            ValidateIsPremiumSpeed(options, isNewUser);
        }

        public string Name { get; }

        public bool IsPremium
        {
            get { return _isPremium; }
            private set
            {
                if (value == _isPremium) return;
                _isPremium = value;
                OnPropertyChanged("IsPremium");
            }
        }

        public void ValidateIsPremiumSpeed(IOptions options, bool isNewUser)
        {
            IsPremium = isNewUser && !options.PremiumPackActivated && new PremiumSpeedChecker().IsPremiumSpeed(Name);
        }

        public override string ToString() => Name;

        // The speed lists are rebuilt with new instances, so a picker finds the chosen speed in
        // them by its name.
        public override bool Equals(object obj) => (obj as SpeedViewModel)?.Name == Name;
        public override int GetHashCode() => Name?.GetHashCode() ?? 0;
    }

    /// <summary>
    /// A premium speed chosen without the premium pack opens the premium offer; when the offer
    /// ends unpaid, the speed chosen before comes back.
    /// </summary>
    public class SpeedLimitPremiumPackPresenter
    {
        private readonly IPremiumPackSellingWizardFactory _premiumPackSellingWizardFactory;
        private readonly IOptions _options;

        public SpeedLimitPremiumPackPresenter(IPremiumPackSellingWizardFactory premiumPackSellingWizardFactory, IOptions options)
        {
            _premiumPackSellingWizardFactory = premiumPackSellingWizardFactory;
            _options = options;
        }

        public void HandleNeedToShowPremiumPackAdvertisement(SpeedViewModel speed, System.Action restoreFreeSpeed)
        {
            if (_options.PremiumPackActivated || !new PremiumSpeedChecker().IsPremiumSpeed(speed.Name)) return;

            var wizard = _premiumPackSellingWizardFactory.CreateInstance(FvdPremiumPackPurchaseFormSource.Popup);
            wizard.Completed += () =>
            {
                if (!_options.PremiumPackActivated) restoreFreeSpeed();
            };
            wizard.Start();
        }
    }
}
