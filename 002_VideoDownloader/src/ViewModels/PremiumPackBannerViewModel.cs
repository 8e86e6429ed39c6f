/*
 * View model for a premium-pack banner in the main window. Showing or hiding the banner sets the
 * "learn more" flag on two other page view models to the opposite value, so those links are hidden
 * while the banner is visible. The banner image is picked from the two-letter language of the
 * application culture. A click creates a selling wizard tagged with the banner as its purchase
 * source and starts it. The constructor only stores its dependencies.
 */
using System.Globalization;
using System.Windows.Input;
using Common.Advertising.Pages.ViewModel;
using Common.Commands;
using Common.ViewModels;
using Monetization.Wizards;
using Monetization.Wizards.Downloader;

namespace VideoDownloader.ViewModels
{
    public class PremiumPackBannerViewModel : ViewModelBase
    {
        private readonly PremiumPackPageViewModel _premiumPackPageViewModel;
        private readonly CrossAdvertisingPageViewModel _crossAdvertisingPageViewModel;
        private readonly string _applicationCulture;
        private readonly IPremiumPackSellingWizardFactory _premiumPackSellingWizardFactory;

        /// <summary>
        /// Starts false, so assigning false before any true returns early and leaves both
        /// learn-more flags untouched.
        /// </summary>
        private bool _isVisible;

        public PremiumPackBannerViewModel(PremiumPackPageViewModel premiumPackPageViewModel, 
            CrossAdvertisingPageViewModel crossAdvertisingPageViewModel,
            string applicationCulture,
            IPremiumPackSellingWizardFactory premiumPackSellingWizardFactory)
        {
            _premiumPackPageViewModel = premiumPackPageViewModel;
            _crossAdvertisingPageViewModel = crossAdvertisingPageViewModel;
            _applicationCulture = applicationCulture;
            _premiumPackSellingWizardFactory = premiumPackSellingWizardFactory;

        }

        /// <summary>
        /// Each read builds a new command bound to HandleClickCommand.
        /// </summary>
        public ICommand ClickCommand
        {
            get { return new DelegateCommand(HandleClickCommand); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value)
                    return;

                _isVisible = value;
                // Chained assignment gives both pages the same value: banner visible (true) means
                // learn-more hidden (false), and the reverse.
                _premiumPackPageViewModel.IsLearnMoreVisible = _crossAdvertisingPageViewModel.IsLearnMoreVisible = !_isVisible;

                OnPropertyChanged("IsVisible");
            }
        }

        public string ImagePath
        {
            get
            {
                // A new CultureInfo is built on each read, so an unknown culture name throws here
                // and a null name throws too. Only the language part counts: "pt-PT" and "pt-BR"
                // both reduce to "pt" and get the BR image, and "zh-CN" gives "zh", which falls to
                // the EN default.
                switch (new CultureInfo(_applicationCulture).TwoLetterISOLanguageName)
                {
                    case "en":
                        return "/Images/MainViewBanner/PremiumPackBannerEN.png";
                    case "it":
                        return "/Images/MainViewBanner/PremiumPackBannerIT.png";
                    case "es":
                        return "/Images/MainViewBanner/PremiumPackBannerES.png";
                    case "pt":
                        return "/Images/MainViewBanner/PremiumPackBannerBR.png";
                    case "fr":
                        return "/Images/MainViewBanner/PremiumPackBannerFR.png";
                    case "ja":
                        return "/Images/MainViewBanner/PremiumPackBannerJP.png";
                    case "ru":
                        return "/Images/MainViewBanner/PremiumPackBannerRU.png";
                    case "de":
                        return "/Images/MainViewBanner/PremiumPackBannerDE.png";
                    default:
                        return "/Images/MainViewBanner/PremiumPackBannerEN.png";
                }
            }
        }

        /// <summary>
        /// Each click creates and starts a separate wizard instance from the factory.
        /// </summary>
        private void HandleClickCommand()
        {
            _premiumPackSellingWizardFactory
                .CreateInstance(FvdPremiumPackPurchaseFormSource.PremiumPackBannerInMainWindow)
                .Start();

        }
    }
}
