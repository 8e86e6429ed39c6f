using Common.ViewModels;

namespace Common.Advertising.Pages.ViewModel
{
    /// <summary>
    /// A page of the main window's advertising area, with its "learn more" link.
    /// </summary>
    public abstract class AdvertisingPageViewModel : ViewModelBase
    {
        private bool _isLearnMoreVisible = true;

        public bool IsLearnMoreVisible
        {
            get { return _isLearnMoreVisible; }
            set
            {
                if (_isLearnMoreVisible == value) return;
                _isLearnMoreVisible = value;
                OnPropertyChanged("IsLearnMoreVisible");
            }
        }
    }

    /// <summary>
    /// The page that tells of the premium pack.
    /// </summary>
    public class PremiumPackPageViewModel : AdvertisingPageViewModel
    {
    }

    /// <summary>
    /// The page that tells of the maker's other programs.
    /// </summary>
    public class CrossAdvertisingPageViewModel : AdvertisingPageViewModel
    {
    }
}
