/*
 * Exposes the download manager's speed limit and concurrent-download limit to a collapsible
 * panel's bindings. Most properties read straight from the shared DownloadManager.Instance instead
 * of caching, so the view sees the manager's current state; only the selected count is also kept
 * in a local field. Setters write the new limit to the manager first, then raise change
 * notifications for the properties derived from it. When the manager reports that its speed or
 * count lists changed, the list, selection and unlimited-state properties are all re-announced
 * together.
 */
namespace VideoDownloader.CustomControls {
    using System.Collections.ObjectModel;

    using VideoDownloader.Services;
    using Common.ViewModels;
    using VideoDownloader.TaskManagers;

    internal class CollapsePanelViewModel : ViewModelBase {
        private ObservableCollection<string> _speedLimitItemSource;

        private ObservableCollection<string> _downloadLimitItemSource;

        private string _currentCountLimit;

        /// <summary>
        /// The count goes through its setter, so the local field (null until now) takes the
        /// manager's value and the count list is loaded. The speed list is loaded explicitly at the
        /// end.
        /// </summary>
        public CollapsePanelViewModel() {
            this.SelectedSpeed = DownloadManager.Instance.MaxSpeedString;
            this.SelectedCount = DownloadManager.Instance.MaxDownloadsString;
            DownloadManager.Instance.SpeedCollectionChanged += this.CollectionChanged;
            DownloadManager.Instance.DownloadsCountCollectionChanged += this.CollectionChanged;
            this.SpeedLimitItemSource = DownloadManager.Instance.GetSpeedList();
        }

        public ObservableCollection<string> DownloadLimitItemSource {
            get {
                return this._downloadLimitItemSource;
            }

            set {
                if (this._downloadLimitItemSource == value) {
                    return;
                }

                this._downloadLimitItemSource = value;
                this.OnPropertyChanged("DownloadLimitItemSource");
            }
        }

        /// <summary>
        /// Handles both manager events. It receives no arguments, so it re-raises every dependent
        /// property instead of working out which one changed.
        /// </summary>
        private void CollectionChanged() {
            this.OnPropertyChanged("SpeedLimitItemSource");
            this.OnPropertyChanged("DownloadLimitItemSource");
            this.OnPropertyChanged("SelectedItemValueSpeedLimit");
            this.OnPropertyChanged("SelectedItemValueCountLimit");
            this.OnPropertyChanged("SelectedSpeed");
            this.OnPropertyChanged("SelectedCount");
            this.OnPropertyChanged("IsSpeedUnlimited");
            this.OnPropertyChanged("IsDownloadsCountUnlimited");
        }

        public bool IsSpeedUnlimited {
            get {
                return !DownloadManager.Instance.IsMaxSpeedLimited();
            }
        }

        public bool IsDownloadsCountUnlimited {
            get {
                return !DownloadManager.Instance.IsMaxDownloadsLimited();
            }
        }

        public string SelectedSpeed {
            get {
                return DownloadManager.Instance.MaxSpeedString;
            }

            set {
                // Null assignments are dropped and leave the manager's limit as it was; an
                // unchanged value skips the list rebuild.
                if (DownloadManager.Instance.MaxSpeedString == value || value == null) {
                    return;
                }

                // The manager is updated before the list is rebuilt from the new value and before
                // IsSpeedUnlimited is raised, so that getter already reports the new state.
                DownloadManager.Instance.MaxSpeedString = value;

                this.SpeedLimitItemSource = DownloadManager.Instance.GetSpeedList(value);

                this.OnPropertyChanged("SelectedItemValueSpeedLimit");
                this.OnPropertyChanged("IsSpeedUnlimited");
            }
        }

        public ObservableCollection<string> SpeedLimitItemSource {
            get {
                return this._speedLimitItemSource;
            }

            set {
                if (this._speedLimitItemSource == value) {
                    return;
                }

                this._speedLimitItemSource = value;
                this.OnPropertyChanged("SpeedLimitItemSource");
            }
        }

        public string SelectedCount {
            get {
                return this._currentCountLimit;
            }

            set {
                // Compares against the local copy rather than the manager, so the first non-null
                // assignment after construction always passes while the field is still null.
                if (this._currentCountLimit == value || value == null) {
                    return;
                }

                this._currentCountLimit = value;
                this.DownloadLimitItemSource = DownloadManager.Instance.GetDownloadsCountList();

                DownloadManager.Instance.MaxDownloadsString = this._currentCountLimit;

                this.OnPropertyChanged("SelectedItemValueCountLimit");
                this.OnPropertyChanged("IsDownloadsCountUnlimited");
            }
        }

        public string SelectedItemValueCountLimit {
            get {
                // With no limit, the raw selection is shown. Otherwise the number gets a singular
                // or plural suffix: "1" becomes "1 " plus DorteTra.Video, and "3" becomes "3 "
                // plus DorteTra.Videos.
                if (!DownloadManager.Instance.IsMaxDownloadsLimited()) {
                    return this.SelectedCount;
                }

                return DownloadManager.Instance.MaxDownloadsString == "1" ? DownloadManager.Instance.MaxDownloadsString + " " + DorteTra.Video : DownloadManager.Instance.MaxDownloadsString + " " + DorteTra.Videos;
            }
        }

        /// <summary>
        /// Reads the manager on every get and always holds the opposite of IsSpeedUnlimited.
        /// </summary>
        public bool RegSquareVisible {
            get {
                return DownloadManager.Instance.IsMaxSpeedLimited();
            }
        }

        /// <summary>
        /// Reads the manager on every get and always holds the opposite of
        /// IsDownloadsCountUnlimited.
        /// </summary>
        public bool GreenSquareVisible {
            get {
                return DownloadManager.Instance.IsMaxDownloadsLimited();
            }
        }
    }
}
