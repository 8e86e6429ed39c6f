using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Common.Commands;
using Common.ViewModels;
using VideoDownloader.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Settings;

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
            Name = new CultureInfo(cultureName).NativeName;
        }

        public string CultureName { get; }
        public string Name { get; }

        public static ObservableCollection<LanguageDescription> InitializeLanguages()
        {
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
            Accounts = new ObservableCollection<Account>(userSettings.Accounts);
            EditAccount = new EditAccountViewModel(this);
        }

        public ObservableCollection<Account> Accounts { get; }
        public EditAccountViewModel EditAccount { get; }

        public void Add(Account account)
        {
            _userSettings.Accounts.Add(account);
            Accounts.Add(account);
        }
    }

    /// <summary>
    /// The login and password of an account being added.
    /// </summary>
    public class EditAccountViewModel : ViewModelBase
    {
        private string _login;
        private string _password;

        public EditAccountViewModel(CredentialsViewModel credentials)
        {
            SaveCommand = new DelegateCommand(() =>
            {
                credentials.Add(new Account(Login, Password, Site));
                ResetLoginPassword();
            }, () => !string.IsNullOrWhiteSpace(Login) && !string.IsNullOrWhiteSpace(Password));
        }

        public FMDownloaderSDK.SiteID Site { get; set; }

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

        public bool IsAccepted => State == LockViewModelState.Lock
            ? !string.IsNullOrEmpty(Password)
            : Password == _userSettings.MasterPassword;
    }
}
