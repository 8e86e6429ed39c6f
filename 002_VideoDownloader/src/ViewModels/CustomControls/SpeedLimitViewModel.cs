/*
 * Presents the download manager's speed limit and simultaneous-download limit to a view. Most
 * properties read DownloadManager directly instead of caching, so changes reach the view through
 * explicitly raised notices. The constructor builds the speed list and subscribes to the manager's
 * two change events. Setting SelectedSpeed writes to the manager and rebuilds the list. For new
 * users, it also hands the presenter a callback that restores the previous speed. SelectedCount is
 * the one cached value, and CollectionChanged resyncs it from the manager.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Common.Commands;
using Common.ViewModels;
using GAnalytics.GAnalytics;
using RalsaBex;
using Ninject.Infrastructure.Language;
using VideoDownloader.CustomControls;
using VideoDownloader.Services;
using VideoDownloader.TaskManagers;

namespace VideoDownloader.ViewModels.CustomControls
{
    public class SpeedLimitViewModel : ViewModelBase
    {
        private readonly DownloadManager _downloadManager;
        private readonly IOptions _options;
        private readonly SpeedLimitPremiumPackPresenter _speedLimitPremiumPackPresenter;
        private readonly bool _isNewUser;
        private readonly IGAnalyticsCategorizedCollector _googleAnalyticsCategorizedCollector;

        private ObservableCollection<SpeedViewModel> _speedLimitItemSource;
        private ObservableCollection<string> _downloadLimitItemSource;

        private string _currentCountLimit;

        private ICommand _speedListOpenedCommand;

        public SpeedLimitViewModel(DownloadManager downloadManager, IOptions options, SpeedLimitPremiumPackPresenter speedLimitPremiumPackPresenter, IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, bool isNewUser)
        {
            _downloadManager = downloadManager;
            _options = options;
            _speedLimitPremiumPackPresenter = speedLimitPremiumPackPresenter;
            _googleAnalyticsCategorizedCollector = googleAnalyticsCategorizedCollector;
            _isNewUser = isNewUser;

            SpeedLimitItemSource =
                new ObservableCollection<SpeedViewModel>(
                    downloadManager.GetSpeedList().Select(x => new SpeedViewModel(_options, x, _isNewUser)).ToEnumerable());
            // Goes through the setter, whose comparison with MaxSpeedString decides whether
            // anything is written.
            SelectedSpeed = new SpeedViewModel(_options, downloadManager.MaxSpeedString, _isNewUser);
            // In this class, only the SelectedCount setter fills DownloadLimitItemSource, so this
            // line also loads that list. If MaxDownloadsString is null, the setter returns early
            // and the list stays null.
            SelectedCount = downloadManager.MaxDownloadsString;

            downloadManager.SpeedCollectionChanged += CollectionChanged;
            downloadManager.DownloadsCountCollectionChanged += CollectionChanged;

            // SpeedListOpenedExecute reads this flag back from the manager, not from the field.
            downloadManager.IsNewUser = isNewUser;
        }

        /// <summary>
        /// Re-raises notices so bindings re-read the manager-backed values after a change this view
        /// model did not make itself.
        /// </summary>
        public void UpdateProperties()
        {
            OnPropertyChanged("IsSpeedUnlimited");
            OnPropertyChanged("SpeedLimitItemSource");
        }

        public ICommand SpeedListOpened
        {
            // The command is created on first read and then reused.
            get { return _speedListOpenedCommand ?? (_speedListOpenedCommand = new DelegateCommand(SpeedListOpenedExecute)); }
        }

        public ObservableCollection<string> DownloadLimitItemSource
        {
            get { return _downloadLimitItemSource; }
            set
            {
                if (_downloadLimitItemSource == value)
                    return;

                _downloadLimitItemSource = value;
                OnPropertyChanged("DownloadLimitItemSource");
            }
        }

        public bool IsSpeedUnlimited
        {
            get { return !_downloadManager.IsMaxSpeedLimited(); }
        }

        public bool IsDownloadsCountUnlimited
        {
            get { return !_downloadManager.IsMaxDownloadsLimited(); }
        }

        public SpeedViewModel SelectedSpeed
        {
            // A fresh instance on every read; the list's item is found by its name
            // (SpeedViewModel.Equals).
            get { return new SpeedViewModel(_options, _downloadManager.MaxSpeedString, _isNewUser); }
            set
            {
                // The separator is no speed: the current one stays.
                if (value == null || value.IsSeparator)
                    return;

                // Skips the write and the list rebuild when the manager already holds this speed.
                if (_downloadManager.MaxSpeedString == value.ToString())
                    return;

                // Snapshot taken before the change so the callback below can restore it.
                SpeedViewModel oldValue = new SpeedViewModel(_options, _downloadManager.MaxSpeedString, _isNewUser);

                SetSpeed(value);

                if (_isNewUser)
                {
                    // The presenter decides whether the lambda runs. If it does, the earlier speed
                    // is written back through SetSpeed.
                    _speedLimitPremiumPackPresenter.HandleNeedToShowPremiumPackAdvertisement(value, () => SetSpeed(oldValue));
                }
            }
        }

        private void SetSpeed(SpeedViewModel value)
        {
            _downloadManager.MaxSpeedString = value.ToString();
            // A new collection instance each time, so the reference check in the setter always
            // passes and a notice is raised.
            SpeedLimitItemSource =
                new ObservableCollection<SpeedViewModel>(
                    _downloadManager.GetSpeedList().Select(x => new SpeedViewModel(_options, x, _isNewUser)).ToEnumerable());
            OnPropertyChanged("IsSpeedUnlimited");
        }

        public ObservableCollection<SpeedViewModel> SpeedLimitItemSource
        {
            get { return _speedLimitItemSource; }
            set
            {
                if (_speedLimitItemSource == value)
                    return;

                _speedLimitItemSource = value;
                OnPropertyChanged("SpeedLimitItemSource");
            }
        }

        public string SelectedCount
        {
            get { return _currentCountLimit; }
            set
            {
                // Null and unchanged values are ignored, leaving both the cache and the manager
                // untouched.
                if (_currentCountLimit == value || value == null)
                    return;

                _currentCountLimit = value;
                DownloadLimitItemSource = _downloadManager.GetDownloadsCountList();
                _downloadManager.MaxDownloadsString = _currentCountLimit;
                OnPropertyChanged("SelectedItemValueCountLimit");
                OnPropertyChanged("IsDownloadsCountUnlimited");
            }
        }

        public string SelectedItemValueCountLimit
        {
            get
            {
                if (!_downloadManager.IsMaxDownloadsLimited())
                {
                    return SelectedCount;
                }

                string result = _downloadManager.MaxDownloadsString;

                // "1" becomes "1 " plus DorteTra.Video, and "3" becomes "3 " plus DorteTra.Videos.
                // When unlimited, the cached SelectedCount is returned unchanged.
                return (result == "1") ? (result + " " + DorteTra.Video) : (result + " " + DorteTra.Videos);
            }
        }

        public bool RegSquareVisible
        {
            // The inverse of IsSpeedUnlimited, read live from the manager.
            get { return _downloadManager.IsMaxSpeedLimited(); }
        }

        public bool GreenSquareVisible
        {
            get { return _downloadManager.IsMaxDownloadsLimited(); }
        }

        private void SpeedListOpenedExecute()
        {
            // The analytics event is sent only for new users without the premium pack. The item
            // validation below runs for everyone.
            if (_isNewUser && !_options.PremiumPackActivated)
            {
                _googleAnalyticsCategorizedCollector.SendEventHit("show_speed_box");
            }
            bool isNewUser = _downloadManager.IsNewUser;
            foreach (var item in SpeedLimitItemSource)
            {
                item.ValidateIsPremiumSpeed(_options, isNewUser);
            }
        }

        /// <summary>
        /// Takes the count from the download manager, then raises change notices for every derived
        /// property, because the others read the manager directly.
        /// </summary>
        private void CollectionChanged()
        {
            // Writes the field directly instead of using the setter, so the value isn't written
            // back to the manager and the count list isn't reloaded.
            _currentCountLimit = _downloadManager.MaxDownloadsString;
            OnPropertyChanged("SpeedLimitItemSource");
            OnPropertyChanged("DownloadLimitItemSource");
            OnPropertyChanged("SelectedItemValueCountLimit");
            OnPropertyChanged("SelectedSpeed");
            OnPropertyChanged("SelectedCount");
            OnPropertyChanged("IsSpeedUnlimited");
            OnPropertyChanged("IsDownloadsCountUnlimited");
        }
    }
}
