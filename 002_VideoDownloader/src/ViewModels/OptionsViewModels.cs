/*
 * Holds what the options window binds to: the interface languages, the saved site accounts with a
 * form for adding one, and the password check for locking or unlocking adult sites. An account
 * typed into EditAccountViewModel goes through CredentialsViewModel.Add into both the user
 * settings and the shown list. The form is then cleared, and a mediator message reports whether
 * the add was confirmed or cancelled. LockAdultSitesViewModel only decides whether the entered
 * password is accepted and stores nothing itself.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Common.Commands;
using Common.Mediator;
using Common.ViewModels;
using VideoDownloader.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Settings;
using ViewModelMessage = RalsaBex.ViewModelMessage;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// A language the program's texts are in.
    /// </summary>
    public class LanguageDescription
    {
        private LanguageDescription(string cultureName)
        {
            CultureName = cultureName;
            // The native name comes from the culture name the enum description gives; a name of
            // "de-DE" would show as "Deutsch (Deutschland)". The CultureInfo constructor throws if
            // the name is not a known culture.
            Name = new CultureInfo(cultureName).NativeName;
        }

        public string CultureName { get; }
        public string Name { get; }

        public static ObservableCollection<LanguageDescription> InitializeLanguages()
        {
            // Languages come in the order of the enum's values, leaving out Unknown.
            return new ObservableCollection<LanguageDescription>(System.Enum.GetValues(typeof(SupportedCulture)).Cast<SupportedCulture>()
                .Where(culture => culture != SupportedCulture.Unknown)
                .Select(culture => new LanguageDescription(culture.GetDescription())));
        }
    }

    /// <summary>
    /// The site accounts of the options: those the settings keep, and the one being added.
    /// </summary>
    public class CredentialsViewModel : ViewModelBase
    {
        private readonly IUserSettings _userSettings;

        public CredentialsViewModel(IUserSettings userSettings)
        {
            _userSettings = userSettings;
            // Accounts is a separate collection filled from the settings at this point. Add writes
            // to both lists so they stay in step.
            Accounts = new ObservableCollection<Account>(userSettings.Accounts);
            // The form opens on the site of the account added last.
            EditAccount = new EditAccountViewModel(this) { Site = userSettings.LastSelectedAccountType };
        }

        public ObservableCollection<Account> Accounts { get; }
        public EditAccountViewModel EditAccount { get; }

        public void Add(Account account)
        {
            _userSettings.Accounts.Add(account);
            // Remembered so that the next CredentialsViewModel starts its form on this site.
            _userSettings.LastSelectedAccountType = account.Site;
            Accounts.Add(account);
        }
    }

    /// <summary>
    /// The site, login and password of an account being added; saving or cancelling tells the
    /// options window to close its drop-out.
    /// </summary>
    public class EditAccountViewModel : ViewModelBase
    {
        private FMDownloaderSDK.SiteID _site;
        private string _login;
        private string _password;

        public EditAccountViewModel(CredentialsViewModel credentials)
        {
            // Save is enabled only when both login and password are non-blank; the site is not
            // checked. Add does not look for duplicates, so the same account saved twice is kept
            // twice. The fields are cleared before the confirmation message is sent.
            SaveCommand = new DelegateCommand(() =>
            {
                credentials.Add(new Account(Login, Password, Site));
                ResetLoginPassword();
                Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.AddAccountConfirmed);
            }, () => !string.IsNullOrWhiteSpace(Login) && !string.IsNullOrWhiteSpace(Password));
            CancelCommand = new DelegateCommand(() =>
            {
                ResetLoginPassword();
                Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.AddAccountCancelled);
            });
        }

        public FMDownloaderSDK.SiteID Site
        {
            get { return _site; }
            set
            {
                _site = value;
                OnPropertyChanged("Site");
            }
        }

        public string Login
        {
            get { return _login; }
            set
            {
                _login = value;
                OnPropertyChanged("Login");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Only the login and password are cleared. The site stays selected, so the next account
        /// starts on the same site.
        /// </summary>
        public void ResetLoginPassword()
        {
            Login = string.Empty;
            Password = string.Empty;
        }
    }

    public enum LockViewModelState
    {
        Lock,
        Unlock
    }

    /// <summary>
    /// Locks the adult sites under a master password, or unlocks them with it. The dialog's OK
    /// is taken when the password is set (lock) or matches the one kept (unlock).
    /// </summary>
    public class LockAdultSitesViewModel : ViewModelBase
    {
        private readonly IUserSettings _userSettings;

        public LockAdultSitesViewModel(LockViewModelState state, IUserSettings userSettings)
        {
            State = state;
            _userSettings = userSettings;
        }

        public LockViewModelState State { get; }
        public string Password { get; set; }

        /// <summary>
        /// Locking accepts any non-empty password. Unlocking needs an exact, case-sensitive match
        /// with the stored master password.
        /// </summary>
        public bool IsAccepted => State == LockViewModelState.Lock
            ? !string.IsNullOrEmpty(Password)
            : Password == _userSettings.MasterPassword;
    }
}
