/*
 * Backs the options window. It copies the stored user settings, proxy details, language, speed
 * limit and download count into bindable properties, lets the view edit them, and writes them back
 * only when SaveCommand runs. The constructor loads everything from IUserSettings,
 * ApplicationSettings and the DownloadManager. Each setter raises change notifications, and some
 * setters also rebuild a dependent list or flag. SaveExecute pushes the edits to the settings and
 * the download manager, saves to the registry, asks about a restart if needed, then closes through
 * the injected close action.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Common;
using Common.Commands;
using Common.Enums;
using Common.DravotoDialogs;
using Common.Tools;
using Common.ViewModels;
using RalsaBex;
using GAnalytics.GAnalytics;
using Ninject.Infrastructure.Language;
using VideoDownloader.CustomControls;
using VideoDownloader.Enums;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;
using VideoDownloader.Views;
using Proxy = VideoDownloader.Model.Proxy;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// The adult-site lock and unlock commands open modal dialogs and write their result straight
    /// into the user settings, outside SaveExecute.
    /// </summary>
    public class OptionsViewModel : ViewModelBase
    {
        #region Constants
        /// <summary>
        /// Handed to Process.Start by MailtoSubmitExecute, so the shell opens it with the default
        /// mail handler. The same value is shown in the error dialog if that fails.
        /// </summary>
        private static string mailtoSubmitUrl = "mailto:submit@downloads.example";
        #endregion

        #region Private values
        /// <summary>
        /// Static, so the user's answer to the restart prompt is shared by every OptionsViewModel
        /// for the life of the process. A later options window will not ask again unless
        /// SaveExecute resets it to null after a language change.
        /// </summary>
        private static bool? _restartWasConfirmed;

        private CredentialsViewModel _credentials;
        private LanguageDescription _currentLanguage;
        private SpeedViewModel _currentSpeed;
        private string _currentDownloadCount;
        private bool _hideAdultThumbs;
        private bool _hideAdultVideo;
        private bool _isAdultProtectionEnabled;
        private bool _isSnifferEnabled;
        private DelegateCommand _lockAdultSitesCommand;
        private DelegateCommand _mailtoSubmitCommand;
        private bool _minimizeToTray;
        /// <summary>
        /// True while the chosen language differs from the culture the application is running in.
        /// It is recomputed by the CurrentLanguage setter.
        /// </summary>
        private bool _needRestart;
        private string _proxyAddress;
        private bool _proxyEnabled;
        private string _proxyPassword;
        private int _proxyPort;
        private string _proxyUserLogin;
        private ICommand _requestCloseCommand;
        private DelegateCommand _saveCommand;
        private DelegateCommand<string> _selectProxyCommand;
        private int _selectedOptionsTab;
        private bool _showPopups;
        private ObservableCollection<SpeedViewModel> _speedLimits;
        private ObservableCollection<string> _downloadLimits;
        private ObservableCollection<LanguageDescription> _supportedLanguages;
        private DelegateCommand _unlockAdultSitesCommand;
        private bool _useProxyAuthorization;

        private readonly IUserSettings _userSettings;
        private readonly IOptions _options;
        private readonly DownloadManager _downloadManager;
        private readonly SpeedLimitPremiumPackPresenter _speedLimitPremiumPackPresenter;
        /// <summary>
        /// Like the other command fields, this is created on first access of its property and then
        /// reused.
        /// </summary>
        private DelegateCommand _speedListOpenedCommand;
        private readonly bool _isNewUser;
        private readonly IGAnalyticsCategorizedCollector _googleAnalyticsCategorizedCollector;
        /// <summary>
        /// Runs when RequestCloseCommand executes. SaveExecute also ends by running it, so saving
        /// and cancelling both close the window, but only saving writes anything.
        /// </summary>
        private readonly Action _animatedClose;
        private ApplicationSettings _applicationSettings;
        #endregion

        #region Constructor
        /// <summary>
        /// The order of the steps matters. The injected fields must be set before SelectedSpeed,
        /// because that setter reads _downloadManager, _options and the presenter.
        /// </summary>
        public OptionsViewModel(IUserSettings userSettings, IOptions options, DownloadManager downloadManager, SpeedLimitPremiumPackPresenter speedLimitPremiumPackPresenter, IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, Action animatedClose, ApplicationSettings applicationSettings, bool isNewUser)
        {
            _userSettings = userSettings;
            _options = options;
            _downloadManager = downloadManager;
            _speedLimitPremiumPackPresenter = speedLimitPremiumPackPresenter;
            _googleAnalyticsCategorizedCollector = googleAnalyticsCategorizedCollector;
            _animatedClose = animatedClose;
            _applicationSettings = applicationSettings;
            _isNewUser = isNewUser;
            
            // Built from the same user settings object. SaveExecute does not read it.
            _credentials = new CredentialsViewModel(_userSettings);

            // Setting SelectedSpeed here already runs its setter, which builds LimitSpeeds. The
            // old value it passes to the presenter callback is null, and the setter ignores null,
            // so that callback cannot undo this first selection.
            SelectedSpeed = new SpeedViewModel(_options, _downloadManager.MaxSpeedString, _isNewUser);
            // This setter also fills DownloadLimits. If MaxDownloadsString is null, the guard
            // returns early and DownloadLimits is never assigned.
            SelectedDownloadCount = _downloadManager.MaxDownloadsString;

            // Replaces the list the SelectedSpeed setter just built with a fresh one holding the
            // same speeds.
            LimitSpeeds = new ObservableCollection<SpeedViewModel>(_downloadManager.GetSpeedList().Select(x => new SpeedViewModel(_options, x, _isNewUser)).ToEnumerable());

            // Property names differ from the stored ones: HideAdultVideo maps to
            // MakeAdultVideoHidden and MinimizeToTray maps to HideToTray. SaveExecute writes them
            // back under the same mapping.
            HideAdultThumbs = userSettings.HideAdultThumbs;
            HideAdultVideo = userSettings.MakeAdultVideoHidden;
            ShowPopups = userSettings.ShowPopups;
            MinimizeToTray = userSettings.HideToTray;
            InitializeProxy();
            IsAdultProtectionEnabled = userSettings.IsAdultProtecionEnabled;
            IsSnifferEnabled = userSettings.IsSnifferEnabled;
            // Restores the tab that was open when the options were last saved, so the window
            // reopens where the user left it.
            SelectedOptionsTab = userSettings.LastSelectedOptionsTab;

            _supportedLanguages = new ObservableCollection<LanguageDescription>();
            // Reset before InitializeLanguages, because setting CurrentLanguage there recomputes
            // NeedRestart from the loaded language.
            _needRestart = false;
            InitializeLanguages();
        }

        /// <summary>
        /// Copies the stored proxy into the separate fields the view binds to. SaveExecute packs
        /// them back into a new Proxy.
        /// </summary>
        private void InitializeProxy()
        {
            ProxyEnabled = _userSettings.ProxyEnabled;
            Proxy proxy = _userSettings.Proxy;
            // Address, port and credentials are loaded even when the proxy is disabled, so turning
            // it back on shows the earlier values.
            ProxyAddress = proxy.Address;
            ProxyPort = proxy.Port;
            UseProxyAuthorization = proxy.AuthorizationRequired;
            ProxyUserLogin = proxy.Login;
            ProxyPassword = proxy.Password;
        }

        /// <summary>
        /// The language list is replaced here, so the empty collection made in the constructor is
        /// never shown.
        /// </summary>
        private void InitializeLanguages()
        {
            _supportedLanguages = LanguageDescription.InitializeLanguages();
            // If no language matches the stored culture, FirstOrDefault returns null. The setter
            // then sees null equal to the initial null and returns early, so NeedRestart stays
            // false.
            CurrentLanguage = _supportedLanguages.FirstOrDefault(lang => lang.CultureName == _applicationSettings.Culture);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The credentials the User has entered on the View
        /// </summary>
        public CredentialsViewModel Credentials
        {
            get
            {
                return this._credentials;
            }
            set
            {
                if (this._credentials == value)
                {
                    return;
                }
                this._credentials = value;
                OnPropertyChanged("Credentials");
            }
        }

        /// <summary>
        /// The users permission whether or not to filter out Adult Content within the result list.
        /// </summary>
        public bool IsAdultProtectionEnabled
        {
            get
            {
                return this._isAdultProtectionEnabled;
            }
            set
            {
                if (this._isAdultProtectionEnabled == value)
                {
                    return;
                }
                this._isAdultProtectionEnabled = value;
                OnPropertyChanged("IsAdultProtectionEnabled");
            }
        }

        public bool IsSnifferEnabled
        {
            get
            {
                return this._isSnifferEnabled;
            }
            set
            {
                if (this._isSnifferEnabled == value)
                {
                    return;
                }
                this._isSnifferEnabled = value;
                OnPropertyChanged("IsSnifferEnabled");
            }
        }

        /// <summary>
        /// Whether the proxy support should be enabled or not.
        /// </summary>
        public bool ProxyEnabled
        {
            get
            {
                return this._proxyEnabled;
            }
            set
            {
                if (this._proxyEnabled == value)
                {
                    return;
                }
                this._proxyEnabled = value;
                OnPropertyChanged("ProxyEnabled");
                // ProxyDisabled and ProxyAuthorizationEnabled are derived from this flag, so their
                // bindings must be told as well.
                OnPropertyChanged("ProxyDisabled");
                OnPropertyChanged("ProxyAuthorizationEnabled");
            }
        }

        /// <summary>
        /// True only when the proxy is enabled and authorization is requested. Unchecking
        /// ProxyEnabled turns it off without changing UseProxyAuthorization.
        /// </summary>
        public bool ProxyAuthorizationEnabled
        {
            get
            {
                return _proxyEnabled && _useProxyAuthorization;
            }
        }

        /// <summary>
        /// Unlike most setters here, this one has no equality check, so it raises notifications
        /// even when the value is unchanged.
        /// </summary>
        public bool UseProxyAuthorization 
        { 
            get
            {
                return _useProxyAuthorization;
            }
            set
            {
                _useProxyAuthorization = value;
                OnPropertyChanged("UseProxyAuthorization");
                // The derived flag must be refreshed too, because it reads this field.
                OnPropertyChanged("ProxyAuthorizationEnabled");
            }
        }

        /// <summary>
        /// The inverse of ProxyEnabled. Its notification is raised only by the ProxyEnabled setter,
        /// since it has no setter of its own.
        /// </summary>
        public bool ProxyDisabled
        {
            get
            {
                return !_proxyEnabled;
            }
        }

        /// <summary>
        /// The address of the proxy if proxy support is enabled.
        /// </summary>
        public string ProxyAddress
        {
            get
            {
                return this._proxyAddress;
            }
            set
            {
                if (this._proxyAddress == value)
                {
                    return;
                }
                this._proxyAddress = value;
                OnPropertyChanged("ProxyAddress");
            }
        }

        /// <summary>
        /// The port of the proxy if proxy support is enabled.
        /// </summary>
        public int ProxyPort
        {
            get
            {
                return this._proxyPort;
            }
            set
            {
                // No equality check, so each assignment notifies the view.
                this._proxyPort = value;
                OnPropertyChanged("ProxyPort");
            }
        }

        /// <summary>
        /// The user login for the proxy if proxy support is enabled.
        /// </summary>
        public string ProxyUserLogin
        {
            get
            {
                return this._proxyUserLogin;
            }
            set
            {
                if (this._proxyUserLogin == value)
                {
                    return;
                }
                this._proxyUserLogin = value;
                OnPropertyChanged("ProxyUserLogin");
            }
        }

        /// <summary>
        /// The password of the proxy if proxy support is enabled.
        /// </summary>
        public string ProxyPassword
        {
            get
            {
                return this._proxyPassword;
            }
            set
            {
                if (this._proxyPassword == value)
                {
                    return;
                }
                this._proxyPassword = value;
                OnPropertyChanged("ProxyPassword");
            }
        }

        /// <summary>
        /// User defined state to hide potential adult thumbnails
        /// </summary>
        public bool HideAdultThumbs
        {
            get
            {
                return this._hideAdultThumbs;
            }
            set
            {
                if (this._hideAdultThumbs == value)
                {
                    return;
                }
                this._hideAdultThumbs = value;
                OnPropertyChanged("HideAdultThumbs");
            }
        }

        /// <summary>
        /// User defined state of whether the downloader should allow suspicious content within the search results
        /// </summary>
        public bool HideAdultVideo
        {
            get
            {
                return this._hideAdultVideo;
            }
            set
            {
                if (this._hideAdultVideo == value)
                {
                    return;
                }
                this._hideAdultVideo = value;
                OnPropertyChanged("HideAdultVideo");
            }
        }

        /// <summary>
        /// The users setting of when the downloader should be allowed to minimize into the tray.
        /// </summary>
        public bool MinimizeToTray
        {
            get
            {
                return this._minimizeToTray;
            }
            set
            {
                if (this._minimizeToTray == value)
                {
                    return;
                }
                this._minimizeToTray = value;
                OnPropertyChanged("MinimizeToTray");
            }
        }

        /// <summary>
        /// The users setting of whether popups may be shown.
        /// </summary>
        public bool ShowPopups
        {
            get
            {
                return this._showPopups;
            }
            set
            {
                if (this._showPopups == value)
                {
                    return;
                }
                this._showPopups = value;
                OnPropertyChanged("ShowPopups");
            }
        }

        /// <summary>
        /// If the user changes a setting requiring the application to restart, the application will claim
        /// that it needs to restart to update the settings.
        /// </summary>
        public bool NeedRestart
        {
            get
            {
                return this._needRestart;
            }
            set
            {
                if (this._needRestart == value)
                {
                    return;
                }
                this._needRestart = value;
                OnPropertyChanged("NeedRestart");
            }
        }

        /// <summary>
        /// The user's answer to the restart prompt; null while the user has not been asked yet.
        /// </summary>
        public bool? RestartWasConfirmed
        {
            get
            {
                // Reads the static field, so every instance returns the same answer.
                return _restartWasConfirmed;
            }
            set
            {
                // Comparing bool? values treats null as equal only to null, so moving from null to
                // false still counts as a change.
                if (value == _restartWasConfirmed)
                {
                    return;
                }
                _restartWasConfirmed = value;
                OnPropertyChanged("RestartWasConfirmed");
            }
        }

        /// <summary>
        /// Which tab is selected within the Options View
        /// </summary>
        public int SelectedOptionsTab
        {
            get
            {
                return this._selectedOptionsTab;
            }
            set
            {
                if (this._selectedOptionsTab == value)
                {
                    return;
                }
                this._selectedOptionsTab = value;
                OnPropertyChanged("SelectedOptionsTab");
            }
        }

        /// <summary>
        /// The languages the user can choose from.
        /// </summary>
        public ObservableCollection<LanguageDescription> SupportedLanguages
        {
            get
            {
                return this._supportedLanguages;
            }
        }

        /// <summary>
        /// A representation of the users selected languages from SupportedLanguages.
        /// </summary>
        public LanguageDescription CurrentLanguage
        {
            get
            {
                return this._currentLanguage;
            }
            set
            {
                // Compared by reference, so a different LanguageDescription object with the same
                // culture name still counts as a change.
                if (object.ReferenceEquals(value, this._currentLanguage))
                {
                    return;
                }
                this._currentLanguage = value;
                OnPropertyChanged("CurrentLanguage");
                // Compared with the culture the application is running in, not the stored one. For
                // example, running in en-US and picking de-DE sets NeedRestart to true; picking
                // en-US again sets it back to false.
                NeedRestart = (this._currentLanguage != null && this._currentLanguage.CultureName != this._options.CultureInfo.Name);
            }
        }

        /// <summary>
        /// The list of speeds a user can select from to limit his download speed to.
        /// </summary>
        public ObservableCollection<SpeedViewModel> LimitSpeeds
        {
            get
            {
                return this._speedLimits;
            }
            set
            {
                if (this._speedLimits == value)
                {
                    return;
                }
                this._speedLimits = value;
                OnPropertyChanged("LimitSpeeds");
            }
        }

        /// <summary>
        /// The current speed the user has selected from LimitSpeeds.
        /// </summary>
        public SpeedViewModel SelectedSpeed
        {
            get
            {
                return this._currentSpeed;
            }
            set
            {
                // A null from the binding is ignored, because the speed list is rebuilt on every
                // selection and the selected speed must stay set for SaveExecute; so is the
                // separator, which is no speed.
                if (value == null || value.IsSeparator || this._currentSpeed == value)
                {
                    return;
                }

                // Kept so the presenter can undo the choice through the callback below.
                var oldValue = _currentSpeed;
                this._currentSpeed = value;
                OnPropertyChanged("SelectedSpeed");
                //Done here, because if the selectedSpeed is set to something from the json-file 
                //i need to reset the isSelected speed otherwise its datatrigger crashes.
                LimitSpeeds = new ObservableCollection<SpeedViewModel>(_downloadManager.GetSpeedList().Select(x => new SpeedViewModel(_options, x, _isNewUser)).ToEnumerable());
                
                // Only new users get the presenter check. Its callback assigns oldValue back,
                // which re-enters this setter, rebuilds the list again and runs the check for the
                // restored value.
                if (_isNewUser)
                    _speedLimitPremiumPackPresenter.HandleNeedToShowPremiumPackAdvertisement(value, () => SelectedSpeed = oldValue);
            }
        }

        /// <summary>
        /// The list of simultaneous download counts a user can select from.
        /// </summary>
        public ObservableCollection<string> DownloadLimits
        {
            get
            {
                return this._downloadLimits;
            }
            set
            {
                if (this._downloadLimits == value)
                {
                    return;
                }
                this._downloadLimits = value;
                OnPropertyChanged("DownloadLimits");
            }
        }

        /// <summary>
        /// The number of downloads the user allows to run at a time.
        /// </summary>
        public string SelectedDownloadCount
        {
            get
            {
                return this._currentDownloadCount;
            }
            set
            {
                // The list refresh below only reaches the view if GetDownloadsCountList returns a
                // different instance than the one held, because the DownloadLimits setter ignores
                // the same reference.
                if (value == this._currentDownloadCount || value == null)
                {
                    return;
                }
                // The field is set before DownloadLimits is refreshed, so the view finds the new
                // selection when the list reloads.
                this._currentDownloadCount = value;
                OnPropertyChanged("SelectedDownloadCount");
                DownloadLimits = _downloadManager.GetDownloadsCountList(); //Done to trigger a downloadLimit list refresh.
            }
        }

        /// <summary>
        /// Used by the ComboBox-binding when its GotFocus on SpeedLimit page
        /// </summary>
        public ICommand SpeedListOpened
        {
            get
            {
                // The ?? makes the command once and returns the same instance on every later read.
                // The other command properties below follow the same pattern.
                return _speedListOpenedCommand
                    ?? (_speedListOpenedCommand = new DelegateCommand(SpeedListOpenedExecute));
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand
                    ?? (_saveCommand = new DelegateCommand(SaveExecute));
            }
        }

        public ICommand SelectProxyCommand
        {
            get
            {
                return _selectProxyCommand
                    ?? (_selectProxyCommand = new DelegateCommand<string>(SelectProxyExecute));
            }
        }

        public ICommand RequestCloseCommand
        {
            get
            {
                // Wraps the injected close action directly. Closing this way does not call
                // SaveExecute, so unsaved edits are dropped.
                return this._requestCloseCommand
                    ?? (_requestCloseCommand = new DelegateCommand(_animatedClose));

            }
        }

        public ICommand LockAdultSitesCommand
        {
            get
            {
                return _lockAdultSitesCommand
                    ?? (_lockAdultSitesCommand = new DelegateCommand(LockAdultSitesExecute));
            }
        }

        public ICommand UnlockAdultSitesCommand
        {
            get
            {
                return _unlockAdultSitesCommand
                    ?? (_unlockAdultSitesCommand = new DelegateCommand(UnlockAdultSitesExecute));
            }
        }

        public ICommand MailtoSubmitCommand
        {
            get
            {
                return _mailtoSubmitCommand
                    ?? (_mailtoSubmitCommand = new DelegateCommand(MailtoSubmitExecute));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// When the speed list is opened, revalidates which of the speeds are premium speeds.
        /// </summary>
        private void SpeedListOpenedExecute()
        {
            // The analytics event is sent only for new users who have not activated the premium
            // pack.
            if (_isNewUser && !_options.PremiumPackActivated)
                _googleAnalyticsCategorizedCollector.SendEventHit("show_speed_box");

            // Each speed rechecks whether it counts as premium against the current options. This
            // way a premium pack activated since the list was built shows up when the list opens.
            foreach (var item in LimitSpeeds)
            {
                item.ValidateIsPremiumSpeed(_options, _isNewUser);
            }
        }

        /// <summary>
        /// Shows the unlock dialog modally. If the user confirms, protection is switched off and
        /// the master password is cleared in the user settings at once.
        /// </summary>
        private void UnlockAdultSitesExecute()
        {
            LockAdultSitesView adultSitesView = new LockAdultSitesView();
            LockAdultSitesViewModel viewModel = new LockAdultSitesViewModel(LockViewModelState.Unlock, this._userSettings);
            // The dialog gets this window as its owner only if this view model is registered to a
            // view. Otherwise it opens without an owner.
            var ownerView = ViewRegistry.Instance.GetView(this);
            if (ownerView != null)
            {
                adultSitesView.Owner = ownerView;
            }
            // Registered so code working with the dialog's view model can find its window. It is
            // unregistered after ShowDialog returns, whatever the result.
            ViewRegistry.Instance.Register(viewModel, adultSitesView);
            adultSitesView.DataContext = viewModel;
            // ShowDialog blocks until the dialog closes. Only true counts as confirmed; false and
            // null leave the settings alone.
            bool? dialogResult = adultSitesView.ShowDialog();
            if (dialogResult == true)
            {
                // Updates both the bound flag and the stored setting, so the view and the settings
                // agree without waiting for SaveExecute.
                this.IsAdultProtectionEnabled = false;
                this._userSettings.IsAdultProtecionEnabled = false;
                this._userSettings.MasterPassword = string.Empty;
            }
            ViewRegistry.Instance.Unregister(viewModel);
        }

        /// <summary>
        /// Mirrors UnlockAdultSitesExecute with the lock state. On confirmation it stores the
        /// password the dialog collected as the new master password.
        /// </summary>
        private void LockAdultSitesExecute()
        {
            LockAdultSitesView adultSitesView = new LockAdultSitesView();
            LockAdultSitesViewModel model = new LockAdultSitesViewModel(LockViewModelState.Lock, this._userSettings);
            // Looks up the owning view twice. It is assigned as the owner only when the lookup is
            // not null.
            if (ViewRegistry.Instance.GetView(this) != null)
            {
                adultSitesView.Owner = ViewRegistry.Instance.GetView(this);
            }
            ViewRegistry.Instance.Register(model, adultSitesView);
            adultSitesView.DataContext = model;
            bool? dialogResult = adultSitesView.ShowDialog();
            if (dialogResult == true)
            {
                this.IsAdultProtectionEnabled = true;
                this._userSettings.IsAdultProtecionEnabled = true;
                // Taken from the dialog's view model after ShowDialog has returned, so it holds
                // what the user entered.
                this._userSettings.MasterPassword = model.Password;
            }
            ViewRegistry.Instance.Unregister(model);
        }

        /// <summary>
        /// Run by the proxy selection in the view with a string parameter. Only "manual" turns the
        /// proxy on.
        /// </summary>
        private void SelectProxyExecute(string parameter)
        {
            switch (parameter)
            {
                case "no":
                    ProxyEnabled = false;
                    return;
                case "manual":
                    ProxyEnabled = true;
                    return;
                // Any other value, including null, disables the proxy the same way "no" does.
                default:
                    ProxyEnabled = false;
                    return;
            }
        }

        /// <summary>
        /// Writes the edited values to the settings and the download manager, then saves to the
        /// registry, optionally asks about a restart, and closes the window.
        /// </summary>
        private void SaveExecute()
        {
            this._userSettings.HideAdultThumbs = HideAdultThumbs;
            this._userSettings.MakeAdultVideoHidden = HideAdultVideo;
            this._userSettings.HideToTray = MinimizeToTray;
            this._userSettings.ShowPopups = ShowPopups;
            this._userSettings.ProxyEnabled = ProxyEnabled;
            // A new Proxy is always stored, even when the proxy is disabled, so the address and
            // credentials survive for next time.
            this._userSettings.Proxy = new Proxy(this.ProxyAddress, this.ProxyPort, this.ProxyUserLogin, this.ProxyPassword, this.UseProxyAuthorization);
            this._userSettings.LastSelectedOptionsTab = SelectedOptionsTab;
            this._userSettings.IsSnifferEnabled = this.IsSnifferEnabled;
            // Here the language is compared with the stored culture rather than the running one. A
            // newly chosen language also clears the earlier restart answer, so the prompt below
            // appears again.
            if (this._currentLanguage != null && this._currentLanguage.CultureName != _applicationSettings.Culture)
            {
                this._applicationSettings.Culture = this._currentLanguage.CultureName;
                // new bool?() is null, which marks the question as not yet asked.
                this.RestartWasConfirmed = new bool?();
            }
            // Speed and download limits are applied to the download manager only on save, and
            // before the settings are written, since the manager stores them in the settings.
            // Cancelling through RequestCloseCommand leaves them as they were.
            this._downloadManager.MaxSpeedString = this._currentSpeed.Name;
            this._downloadManager.MaxDownloadsString = this._currentDownloadCount;
            // Runs after the download manager has been updated and before the restart prompt, so
            // the settings are on disk whatever the user answers.
            this._userSettings.SaveToRegistry();
            //The user is only asked about a restart while no answer has been given yet.
            if (this.NeedRestart && !this.RestartWasConfirmed.HasValue)
            {
                // Blocks on a Yes/No warning dialog. The title and message come from resource
                // strings.
                DravotoDialogResult result = DravotoDialog.Show(DorteTra.WndMsgTitleNeedRestart, DorteTra.MsgNeedRestartToApplySettings, DravotoDialogButton.YesNo, DravotoDialogIcon.Warning);
                // Any answer other than Yes, such as No or closing the dialog, is stored as false.
                if (result == DravotoDialogResult.Yes)
                {
                    this.RestartWasConfirmed = true;
                }
                else
                {
                    this.RestartWasConfirmed = false;
                }
            }
            // Closes the window through the same action as RequestCloseCommand, once everything
            // has been written.
            RequestCloseCommand.Execute(null);
        }

        /// <summary>
        /// Asks the shell to open the mail link. Any exception from Process.Start, such as when no
        /// mail handler is registered, is caught here.
        /// </summary>
        private void MailtoSubmitExecute()
        {
            try
            {
                Process.Start(mailtoSubmitUrl);
            }
            catch
            {
                // The error dialog shows the link itself followed by the error text, so the user
                // can copy the address by hand.
                DravotoDialog.Show(Common.DravotoCommon.AboutMsgTitleLinkError, (mailtoSubmitUrl + " " + Common.DravotoCommon.AboutMsgTextLinkError));
            }
        }
        #endregion
    }
}
