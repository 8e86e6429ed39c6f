/*
 * Loads the user's program settings from two registry subkeys, UserSettings and Accounts, into one
 * shared instance and writes them back on request. Each load or save starts by looking up the
 * registry path in app config again. Loading runs inside a nested class's static initialization,
 * and read errors are traced and rethrown. Saving writes the common values, then rebuilds the
 * Accounts subkey from scratch, and raises SettingsSaved only when both parts succeed. Reset loads
 * a new instance, so code still holding the old object keeps its old values.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Common;
using Common.Advertising;
using Common.Tools;
using FMDownloaderSDK;

using Microsoft.Win32;

using VideoDownloader.Model;
using VideoDownloader.Model.Automation;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Tools;

namespace VideoDownloader.Settings
{
    /// <summary>
    /// Process-wide settings read once from the registry under the current user; the path comes
    /// from app config (the application's key when it names none), account passwords are stored
    /// encrypted with DPAPI and logins in plain text.
    /// </summary>
    public partial class UserSettings : IUserSettings
    {
        #region Registry key names
        /// <summary>
        /// This is a key in app config whose value is the registry path, not a registry value name.
        /// SaveToRegistry passes it through GetRegistryPath the same way loading does.
        /// </summary>
        private const string GeneralRegistryKey = "GeneralRegistryPath";

        // user settings keys
        private const string SavedFoldersSeparator = "/r/n";


        /// <summary>
        /// These are the value names under the UserSettings subkey; renaming a string leaves values
        /// saved under the old name unread.
        /// </summary>
        private const string HideToTrayKey = "HideToTray";
        private const string ShowPopupsKey = "ShowPopups";
        private const string HideAdultThumbsKey = "HideAdultThumbs";
        private const string MakeAdultVideoHiddenKey = "MakeAdultVideoHidden";
        private const string LastSelectedVideoKey = "LastSelectedVideo";
        private const string LastSelectedActionKey = "LastSelectedAction";
        private const string LastSelectedConversionKey = "LastSelectedConversion";
        private const string LastUpdateCheckKey = "LastUpdateCheckKey";
        private const string MaxSavedFoldersKey = "MaxSavedFolders";
        private const string LastSelectedFoldersKey = "LastSelectedFolders";
        private const string ProxyEnabledKey = "ProxyEnabled";
        private const string ProxyAddressKey = "ProxyAddress";
        private const string ProxyPortKey = "ProxyPort";
        private const string ProxyAuthorizationRequiredKey = "ProzyAuthorizationRequiredKey";
        private const string ProxyLoginKey = "ProxyLogin";
        private const string ProxyPasswordKey = "ProxyPassword";
        private const string YoutubeAccountsCountString = "YoutubeAccountsCount";
        /// <summary>
        /// Formatted with the account's zero-based index within its own site, so index 2 gives
        /// "YoutubeAccountL_2" alongside the matching password name.
        /// </summary>
        private const string YoutubeAccountLoginString = "YoutubeAccountL_{0}";

        private const string YoutubeAccountPasswordString = "YoutubeAccountP_{0}";

        private const string FacebookAccountsCountString = "FacebookAccountsCount";

        private const string FacebookAccountLoginString = "FacebookAccountL_{0}";

        private const string FacebookAccountPasswordString = "FacebookAccountP_{0}";

        private const string NicovideoAccountsCountString = "NicovideoAccountsCount";

        private const string NicovideoAccountLoginString = "NicovideoAccountL_{0}";

        private const string NicovideoAccountPasswordString = "NicovideoAccountP_{0}";

        private const string LastSelectedOptionsTabKey = "LastSelectedOptionsTab";
        private const string LastSelectedAudioFoldersKey = "LastSelectedAudioFolders";
        private const string LastSelectedPlaylistQualityKey = "LastSelectedPlaylistQuality";
        private const string ITunesCheckBoxStatesKey = "iTunesCheckBoxStates";
        private const string IsAutomationEnabledKey = "IsAutomationEnabled";
        private const string AutomationQualityKey = "AutomationQuality";
        private const string AutomationActionKey = "AutomationAction";
        private const string AutomationOutputFolderKey = "AutomationOutputFolder";
        private const string IsSnifferEnabledKey = "IsSnifferEnabled";
        private const string MaxDownloadsKey = "MaxDownloads";
        private const string MaxDownloadsInPlaylistKey = "MaxDownloadsInPlaylist";
        private const string MaxDownloadSpeedKey = "MaxDownloadSpeed";
        private const string MaxDetectsKey = "MaxDetects";
        private const string LastSelectedAccountTypeKey = "LastSelectedAccountType";
        private const string IsAdultProtecionEnabledKey = "IsAdultProtecionEnabled";
        private const string MasterPasswordKey = "MasterPassword";
        private const string DownloaderPersistentListFilenameKey = "DownloaderPersistentListFilename";
        private const string MainPersistentListFilenameKey = "MainPersistentListFilename";
        private const string HistoryFormPositionKey = "HistoryFormPosition";
        private const string HistoryFormSizeKey = "HistoryFormSize";
        private const string HistoryFormMaximazedKey = "HistoryFormMaximazed";
        private const string HistoryListLayoutKey = "HistoryListLayout";
        #endregion

        /// <summary>
        /// The program's folder under the user's local application data, the folders in it for
        /// unfinished task lists and for the playlists' output folders, and the download history.
        /// </summary>
        public static readonly string DefaultFVDPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DorteTra");
        /// <summary>
        /// Derived from DefaultFVDPath when the class is initialized; the default persistent list
        /// files in the loader sit inside DefaultPersistentPath.
        /// </summary>
        public static readonly string DefaultPersistentPath = Path.Combine(DefaultFVDPath, "Persistent");
        public static readonly string DefaultPlaylistsHistoryPath = Path.Combine(DefaultFVDPath, "PlaylistsHistory");
        public static readonly string DefaultHistoryFilename = Path.Combine(DefaultFVDPath, "History.dat");

        /// <summary>
        /// Loading happens in this nested class's static initialization. An exception from
        /// GetSettingsFromRegistry therefore surfaces as a TypeInitializationException when
        /// Instance is first read, and the type stays unusable afterwards.
        /// </summary>
        private class SingletonNested
        {
            /// <summary>
            /// Becomes null when the config holds an empty registry path, so Instance can be null.
            /// </summary>
            internal static UserSettings Instance = GetSettingsFromRegistry();
        }

        #region SettingsSaved event

        /// <summary>
        /// Raised by SaveToRegistry, with empty EventArgs, only after both registry parts were
        /// written.
        /// </summary>
        public event SettingsSavedEventHandler SettingsSaved;

        /// <summary>
        /// Copying the delegate first means a handler removed by another thread between the check
        /// and the call can't cause a null reference.
        /// </summary>
        private void OnSettingsSaved(EventArgs e)
        {
            SettingsSavedEventHandler handler = SettingsSaved;

            if (handler != null) handler(this, e);
        }
        #endregion

        #region Ctor
        /// <summary>
        /// Private, so instances are created only inside the class, here by
        /// GetSettingsFromRegistry.
        /// </summary>
        private UserSettings()
        {
        }

        /// <summary>
        /// Reads the nested field at the moment of the call, so after Reset it returns the newly
        /// loaded object.
        /// </summary>
        public static UserSettings Instance
        {
            get { return SingletonNested.Instance; }
        }

        #region Read
        /// <summary>
        /// Looks up the app config value for this key; a missing key or a read error is traced and
        /// gives the application's own registry key rather than an exception.
        /// </summary>
        private static string GetRegistryPath(string key)
        {
            var appSettings = new AppSettingsReader();
            try
            {
                return appSettings.GetValue(key, typeof(string)).ToString();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(e.Message);
                return ConstantPaths.WorkDownloaderRegistryKey;
            }
        }

        /// <summary>
        /// Common settings load before accounts, and an exception from either propagates to the
        /// caller instead of returning a half-filled object.
        /// </summary>
        private static UserSettings GetSettingsFromRegistry()
        {
            var settings = new UserSettings();
            string registryPath = GetRegistryPath(GeneralRegistryKey);
            if (string.IsNullOrEmpty(registryPath))
            {
                return null;
            }

            InitializeCommonSettings(registryPath, settings);
            InitializeAccountSettings(registryPath, settings);

            return settings;
        }

        private static void InitializeAccountSettings(string registryPath, UserSettings settings)
        {
            // The subkey is the configured path plus "\\Accounts" under the current user's hive;
            // it is closed in finally whether loading succeeds or throws.
            string accountsKeyString = registryPath + "\\Accounts";
            var accountsRegedit = new Regedit(accountsKeyString, RegistryHive.CurrentUser);
            try
            {
                // All three sites read their own count and indexed value names from this one open
                // key.
                accountsRegedit.Open(false);
                LoadYoutubeAccounts(accountsRegedit, settings);
                LoadFacebookAccounts(accountsRegedit, settings);
                LoadNicovideoAccounts(accountsRegedit, settings);
            }
            catch (Exception)
            {
                System.Diagnostics.Trace.WriteLine("Couldn't read account's settings from registry");
                throw;
            }
            finally
            {
                accountsRegedit.Close();
            }
        }

        private static void LoadYoutubeAccounts(Regedit accountsRegedit, UserSettings settings)
        {
            // 1 is passed as the default count, so with no stored count index 0 is still tried. An
            // entry that comes back with an empty login or password is skipped by LoadAccounts.
            int youtubeAccountsCount = accountsRegedit.GetValue(YoutubeAccountsCountString, 1);
            LoadAccounts(accountsRegedit, youtubeAccountsCount, settings.Accounts, SiteID.Youtube, YoutubeAccountLoginString, YoutubeAccountPasswordString);

        }

        private static void LoadFacebookAccounts(Regedit accountsRegedit, UserSettings settings)
        {
            int facebookAccountsCount = accountsRegedit.GetValue(FacebookAccountsCountString, 1);
            LoadAccounts(accountsRegedit, facebookAccountsCount, settings.Accounts, SiteID.Facebook, FacebookAccountLoginString, FacebookAccountPasswordString);
        }

        private static void LoadNicovideoAccounts(Regedit accountsRegedit, UserSettings settings)
        {
            int nicovideoAccountsCount = accountsRegedit.GetValue(NicovideoAccountsCountString, 1);
            LoadAccounts(accountsRegedit, nicovideoAccountsCount, settings.Accounts, SiteID.Niconico, NicovideoAccountLoginString, NicovideoAccountPasswordString);
        }

        private static void LoadAccounts(Regedit accountsRegedit, int accountsCount, IList<Account> accounts, SiteID site,
            string loginRegistryString, string passwordRegistryString)
        {
            // A null list ends loading quietly. Accounts is initialized with the object, so the
            // callers here always pass a list.
            if (accounts == null)
            {
                return;
            }

            // Indexes run from 0 to count minus 1; a count of 0 or less reads nothing.
            for (int i = 0; i < accountsCount; i++)
            {
                string login = accountsRegedit.GetValue(string.Format(loginRegistryString, i), string.Empty);
                var passwordBytes = accountsRegedit.GetValue(string.Format(passwordRegistryString, i), new byte[0]);
                // An entry is kept only when the login, the password blob and the decrypted
                // password are all non-empty. Otherwise it is skipped without error, and later
                // indexes still load.
                if (!string.IsNullOrEmpty(login) && passwordBytes.Length > 0)
                {
                    string password = passwordBytes.UnprotectByDPAPI();
                    if (!string.IsNullOrEmpty(password))
                    {
                        var account = new Account(login, password, site);
                        accounts.Add(account);
                    }
                }

            }
        }
        private static void InitializeCommonSettings(string registryPath, UserSettings settings)
        {
            System.Diagnostics.Trace.WriteLine("Inititialize common settings");
            string commonKeyString = registryPath + "\\UserSettings";
            var commonRegedit = new Regedit(commonKeyString, RegistryHive.CurrentUser);
            try
            {
                // Every value below comes from this one open key, which is closed in finally. Any
                // exception, such as a malformed iTunes pair that int.Parse or bool.Parse rejects,
                // is traced and rethrown, so no partly read object reaches Instance.
                commonRegedit.Open(false);
                System.Diagnostics.Trace.WriteLine("Registry opened");
                settings.HideToTray = commonRegedit.GetValue(HideToTrayKey, false);
                settings.ShowPopups = commonRegedit.GetValue(ShowPopupsKey, true);
                SetLastUpdateCheck(commonRegedit, settings);
                settings.HideAdultThumbs = commonRegedit.GetValue(HideAdultThumbsKey, false);
                settings.MakeAdultVideoHidden = commonRegedit.GetValue(MakeAdultVideoHiddenKey, false);
                // MaxSavedFolders has to be set before the folder lists are read, because
                // InitializeSavedFolders trims them by it.
                settings.MaxSavedFolders = commonRegedit.GetValue(MaxSavedFoldersKey, 5);
                settings.LastSelectedOptionsTab = commonRegedit.GetValue(LastSelectedOptionsTabKey, 0);

                System.Diagnostics.Trace.WriteLine("Loading last selected format ");
                int selectedQuality = commonRegedit.GetValue(LastSelectedVideoKey, 0);
                settings.LastSelectedQuality = selectedQuality;

                // Casting an int to an enum isn't checked, so a stored number that matches no
                // member still becomes that enum value, here and in the casts below.
                int selectedAction = commonRegedit.GetValue(LastSelectedActionKey, (int)TaskAction.Download);
                settings.LastSelectedAction = (TaskAction)selectedAction;

                settings.LastSelectedConversion = (ConversionType)commonRegedit.GetValue(LastSelectedConversionKey, (int)ConversionType.None);
                settings.LastSelectedPlaylistQuality = (PlaylistQuality)commonRegedit.GetValue(LastSelectedPlaylistQualityKey, (int)PlaylistQuality.HD);
                settings.LastSelectedAccountType = (SiteID)commonRegedit.GetValue(LastSelectedAccountTypeKey, (int)SiteID.Youtube);
                settings.AutomationQuality = (AutoQuality)commonRegedit.GetValue(AutomationQualityKey, 0);
                settings.AutomationAction = (AutoAction)commonRegedit.GetValue(AutomationActionKey, 0);
                // Stored as "conversion=flag" pairs joined by ';', e.g. "0=True;3=False".
                settings.iTunesCheckBoxStates = commonRegedit.GetValue(ITunesCheckBoxStatesKey, string.Empty)
                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(pair => pair.Split('='))
                    .Select(pair => new MutableTuple<ConversionType, bool>((ConversionType)int.Parse(pair[0]), bool.Parse(pair[1]))).ToList();

                settings.IsAutomationEnabled = commonRegedit.GetValue(IsAutomationEnabledKey, false);
                settings.AutomationOutputFolder = commonRegedit.GetValue(AutomationOutputFolderKey, string.Empty);
                settings.IsSnifferEnabled = commonRegedit.GetValue(IsSnifferEnabledKey, true);
                // 0 stands for no limit on downloads and speed.
                settings.MaxDownloads = commonRegedit.GetValue(MaxDownloadsKey, 0);
                settings.MaxDownloadsInPlaylist = commonRegedit.GetValue(MaxDownloadsInPlaylistKey, 1);
                settings.MaxDownloadSpeed = commonRegedit.GetValue(MaxDownloadSpeedKey, 0);
                settings.MaxDetects = commonRegedit.GetValue(MaxDetectsKey, 1);
                settings.IsAdultProtecionEnabled = commonRegedit.GetValue(IsAdultProtecionEnabledKey, false);
                // The master password is stored as a DPAPI blob, decrypted here and protected
                // again by ProtectOrEmpty on save.
                settings.MasterPassword = commonRegedit.GetValue(MasterPasswordKey, new byte[0]).UnprotectByDPAPI();
                settings.DownloaderPersistentListFilename = commonRegedit.GetValue(DownloaderPersistentListFilenameKey, Path.Combine(DefaultPersistentPath, "Downloader.dat"));
                settings.MainPersistentListFilename = commonRegedit.GetValue(MainPersistentListFilenameKey, Path.Combine(DefaultPersistentPath, "Main.dat"));

                // A history window never saved has no position (NegativeInfinity) and an empty size.
                settings.HistoryFormPosition = Point.Parse(commonRegedit.GetValue(HistoryFormPositionKey, "-Infinity,-Infinity"));
                settings.HistoryFormSize = Size.Parse(commonRegedit.GetValue(HistoryFormSizeKey, "Empty"));
                settings.HistoryFormMaximazed = commonRegedit.GetValue(HistoryFormMaximazedKey, false);
                // Kept as a raw int in a private field and written back unchanged by
                // SaveCommonSettings; -1 is the value used when none was stored.
                settings._historyListLayout = commonRegedit.GetValue(HistoryListLayoutKey, -1);

                System.Diagnostics.Trace.WriteLine("Loading folders");
                string lastSavedFolders = commonRegedit.GetValue(LastSelectedFoldersKey, string.Empty);
                // Video and audio folders are parsed separately by the same rules, and each list
                // is trimmed to MaxSavedFolders.
                settings.LastSelectedVideoFolders = InitializeSavedFolders(lastSavedFolders, settings);
                settings.LastSelectedAudioFolders = InitializeSavedFolders(commonRegedit.GetValue(LastSelectedAudioFoldersKey, string.Empty), settings);

                // The proxy values come from the same UserSettings key and are read last.
                InitializeProxy(commonRegedit, settings);

            }
            catch (Exception)
            {
                System.Diagnostics.Trace.WriteLine("Couldn't read general settings from registry");
                throw;
            }
            finally
            {
                commonRegedit.Close();
            }
        }

        private static void SetLastUpdateCheck(Regedit regedit, UserSettings settings)
        {
            // The default is today's date in invariant form, and the save also writes
            // LastUpdateCheck with the invariant culture, so the stored text parses back with the
            // same provider.
            var lastUpdateString = regedit.GetValue(LastUpdateCheckKey, DateTime.Today.ToString(CultureInfo.InvariantCulture));
            DateTime result;
            CultureInfo provider = CultureInfo.InvariantCulture;
            bool parsed = DateTime.TryParse(lastUpdateString, provider, DateTimeStyles.None, out result);
            if (parsed)
            {
                settings.LastUpdateCheck = result;
                return;
            }

            // Text that fails to parse sets the check date to today instead of throwing.
            settings.LastUpdateCheck = DateTime.Today;
        }

        private static void InitializeProxy(Regedit regedit, UserSettings settings)
        {
            System.Diagnostics.Trace.WriteLine("Loading proxy settings");
            settings.ProxyEnabled = regedit.GetValue(ProxyEnabledKey, false);
            // The defaults come from Proxy.Localhost. A stored address that is blank or whitespace
            // is replaced by the same default address, while the port is used as stored.
            var address = regedit.GetValue(ProxyAddressKey, Proxy.Localhost.Address);
            var port = regedit.GetValue(ProxyPortKey, Proxy.Localhost.Port);
            if (string.IsNullOrWhiteSpace(address))
            {
                address = Proxy.Localhost.Address;
            }

            bool authorization = regedit.GetValue(ProxyAuthorizationRequiredKey, false);
            string login = regedit.GetValue(ProxyLoginKey, string.Empty);
            var passwordBytes = regedit.GetValue(ProxyPasswordKey, new byte[0]);
            string password = string.Empty;
            if (passwordBytes.Length > 0)
            {
                password = passwordBytes.UnprotectByDPAPI();
            }

            // Login and the authorization flag are taken as stored, even when authorization is
            // off.
            settings.Proxy = new Proxy(address, port, login, password, authorization);
        }

        /// <summary>
        /// With no saved text, returns whichever of the user's video, documents, music and desktop
        /// folders exist, in that order. Otherwise it replaces invalid path characters with spaces,
        /// splits on SavedFoldersSeparator with empty pieces dropped, and keeps the first
        /// MaxSavedFolders entries. Saved entries are not checked for existence.
        /// </summary>
        private static List<string> InitializeSavedFolders(string savedFoldersString, UserSettings settings)
        {
            if (string.IsNullOrEmpty(savedFoldersString))
            {
                System.Diagnostics.Trace.WriteLine("Saved folders is emty. Loading standart folders");
                var standardFolders = new List<string>()
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
                    Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                };
                var existingFolders = new List<string>();
                foreach (string folder in standardFolders)
                {
                    if (Directory.Exists(folder))
                    {
                        existingFolders.Add(folder);
                    }
                }

                return existingFolders;
            }
            else
            {
                char[] invalidChars = Path.GetInvalidPathChars();
                var builder = new StringBuilder(savedFoldersString);
                foreach (char invalidCharacter in invalidChars)
                {
                    builder.Replace(invalidCharacter, ' ');
                }

                List<string> saved = builder.ToString().Split(new[] { SavedFoldersSeparator },
                    StringSplitOptions.RemoveEmptyEntries).ToList();

                // For example, seven saved folders with MaxSavedFolders 5 give RemoveRange(5, 2),
                // which keeps the first five.
                if (saved.Count > settings.MaxSavedFolders)
                {
                    saved.RemoveRange(settings.MaxSavedFolders, saved.Count - settings.MaxSavedFolders);
                }

                return saved;
            }
        }
        #endregion
        #endregion
        #region Public properties

        /// <summary>
        /// Filled by InitializeCommonSettings and written back by SaveCommonSettings; setting them
        /// changes nothing in the registry until SaveToRegistry runs.
        /// </summary>
        public bool HideToTray { get; set; }
        public bool ShowPopups { get; set; }
        public bool HideAdultThumbs { get; set; }
        public bool MakeAdultVideoHidden { get; set; }
        public bool ProxyEnabled { get; set; }
        public Proxy Proxy { get; set; }
        public int LastSelectedQuality { get; set; }
        public TaskAction LastSelectedAction { get; set; }
        public ConversionType LastSelectedConversion { get; set; }
        public DateTime LastUpdateCheck { get; set; }
        /// <summary>
        /// Assigned only while loading. Callers can still change the lists' contents, and saving
        /// trims these same lists in place.
        /// </summary>
        public List<string> LastSelectedVideoFolders { get; private set; }
        public List<string> LastSelectedAudioFolders { get; private set; }
        public int MaxSavedFolders { get; set; }
        public int LastSelectedOptionsTab { get; set; }
        /// <summary>
        /// Holds every site's accounts in one list. The three site properties below build a new
        /// filtered list on each access, so adding to or removing from them leaves Accounts
        /// unchanged.
        /// </summary>
        public List<Account> Accounts { get; } = new List<Account>();
        public List<Account> YoutubeAccounts => Accounts.FindAll(account => account.Site == SiteID.Youtube);
        public List<Account> FacebookAccounts => Accounts.FindAll(account => account.Site == SiteID.Facebook);
        public List<Account> NicovideoAccounts => Accounts.FindAll(account => account.Site == SiteID.Niconico);

        public PlaylistQuality LastSelectedPlaylistQuality { get; set; }
        /// <summary>
        /// The loader assigns a list that is empty when nothing was stored, and SaveCommonSettings
        /// joins it back in the same pair format.
        /// </summary>
        public List<MutableTuple<ConversionType, bool>> iTunesCheckBoxStates { get; set; }
        public bool IsAutomationEnabled { get; set; }
        public AutoQuality AutomationQuality { get; set; }
        public AutoAction AutomationAction { get; set; }
        public string AutomationOutputFolder { get; set; }
        public bool IsSnifferEnabled { get; set; }
        public int MaxDownloadsInPlaylist { get; set; }
        public int MaxDetects { get; set; }
        public SiteID LastSelectedAccountType { get; set; }
        public bool IsAdultProtecionEnabled { get; set; }
        public string MasterPassword { get; set; }
        public int MaxDownloadSpeed { get; set; }
        public int MaxDownloads { get; set; }
        public string DownloaderPersistentListFilename { get; set; }
        public string MainPersistentListFilename { get; set; }

        /// <summary>
        /// No advertisement reads these yet, so none is made.
        /// </summary>
        public IAdvertisingVersionProvider VersionProvider { get; }
        public IAdvertisingVersionProvider FvdPremiumVersionProvider { get; }
        public IAdvertisingVersionProvider FvdIncognitoVersionProvider { get; }
        public IAdvertisingShowCounter MusicBoxAdvertisingShowCounter { get; }
        public IAdvertisingShowCounter FvdPremiumAdvertisingShowCounter { get; }
        public IAdvertisingShowCounter FvdIncognitoAdvertisingShowCounter { get; }

        /// <summary>
        /// The history window's place, size and state when it was last closed; the list layout is
        /// kept as the number of HistoryView.ListLayout.
        /// </summary>
        public Point HistoryFormPosition { get; set; }
        public Size HistoryFormSize { get; set; }
        public bool HistoryFormMaximazed { get; set; }
        private int _historyListLayout;

        #endregion

        #region Save of settings in Registry

        /// <summary>
        /// Both parts are always attempted, because each result is stored before the check.
        /// SettingsSaved fires only when both return true; a failure is only traced and never
        /// thrown.
        /// </summary>
        public void SaveToRegistry()
        {
            bool commonSettingsSaved = SaveCommonSettings(GeneralRegistryKey);
            bool accountsSettingsSaved = SaveAccountsSettings(GeneralRegistryKey);
            if (commonSettingsSaved && accountsSettingsSaved)
            {
                OnSettingsSaved(new EventArgs());
            }
        }

        /// <summary>
        /// Loads into a new object stored in the nested field and leaves this instance as it was.
        /// An empty configured path makes Instance null, and a failed load throws out of Reset.
        /// </summary>
        public void Reset()
        {
            SingletonNested.Instance = GetSettingsFromRegistry();
        }

        private bool SaveCommonSettings(string generalPathKey)
        {
            // The config path is looked up again on every save instead of being kept from loading.
            string commonKeyString = GetRegistryPath(generalPathKey) + "\\UserSettings";
            var commonRegedit = new Regedit(commonKeyString, RegistryHive.CurrentUser);
            try
            {
                // All writes share one try, so the first failing SetValue stops the rest: earlier
                // values stay written and the method returns false.
                commonRegedit.Open(true);

                commonRegedit.SetValue(HideToTrayKey, HideToTray);
                commonRegedit.SetValue(ShowPopupsKey, ShowPopups);
                commonRegedit.SetValue(HideAdultThumbsKey, HideAdultThumbs);
                commonRegedit.SetValue(MakeAdultVideoHiddenKey, MakeAdultVideoHidden);
                commonRegedit.SetValue(LastSelectedVideoKey, LastSelectedQuality);
                commonRegedit.SetValue(LastSelectedActionKey, (int)LastSelectedAction);
                commonRegedit.SetValue(LastSelectedConversionKey, (int)LastSelectedConversion);
                commonRegedit.SetValue(LastUpdateCheckKey, LastUpdateCheck.ToString(CultureInfo.InvariantCulture));
                commonRegedit.SetValue(MaxSavedFoldersKey, MaxSavedFolders);
                commonRegedit.SetValue(LastSelectedOptionsTabKey, LastSelectedOptionsTab);

                commonRegedit.SetValue(LastSelectedPlaylistQualityKey, (int)LastSelectedPlaylistQuality);
                commonRegedit.SetValue(LastSelectedAccountTypeKey, (int)LastSelectedAccountType);
                commonRegedit.SetValue(AutomationQualityKey, (int)AutomationQuality);
                commonRegedit.SetValue(AutomationActionKey, (int)AutomationAction);
                // Each entry is written as the enum's number and its flag joined by '=', with ';'
                // between entries, which the loader splits back into pairs.
                commonRegedit.SetValue(ITunesCheckBoxStatesKey, string.Join(";", iTunesCheckBoxStates.Select(state => (int)state.Item1 + "=" + state.Item2)));
                commonRegedit.SetValue(IsAutomationEnabledKey, IsAutomationEnabled);
                commonRegedit.SetValue(AutomationOutputFolderKey, AutomationOutputFolder);
                commonRegedit.SetValue(IsSnifferEnabledKey, IsSnifferEnabled);
                commonRegedit.SetValue(MaxDownloadsKey, MaxDownloads);
                commonRegedit.SetValue(MaxDownloadsInPlaylistKey, MaxDownloadsInPlaylist);
                commonRegedit.SetValue(MaxDownloadSpeedKey, MaxDownloadSpeed);
                commonRegedit.SetValue(MaxDetectsKey, MaxDetects);
                commonRegedit.SetValue(IsAdultProtecionEnabledKey, IsAdultProtecionEnabled);
                // An empty or null master password is saved as an empty blob instead of being
                // encrypted.
                commonRegedit.SetValue(MasterPasswordKey, ProtectOrEmpty(MasterPassword));
                commonRegedit.SetValue(DownloaderPersistentListFilenameKey, DownloaderPersistentListFilename);
                commonRegedit.SetValue(MainPersistentListFilenameKey, MainPersistentListFilename);
                commonRegedit.SetValue(HistoryFormPositionKey, HistoryFormPosition);
                commonRegedit.SetValue(HistoryFormSizeKey, HistoryFormSize);
                commonRegedit.SetValue(HistoryFormMaximazedKey, HistoryFormMaximazed);
                commonRegedit.SetValue(HistoryListLayoutKey, _historyListLayout);

                string savedFolders = SavedFoldersIntoOneString(LastSelectedVideoFolders);
                commonRegedit.SetValue(LastSelectedFoldersKey, savedFolders);
                commonRegedit.SetValue(LastSelectedAudioFoldersKey, SavedFoldersIntoOneString(LastSelectedAudioFolders));

                // The proxy is saved inside the same try, so a failure there, a null Proxy
                // included, also makes this method return false.
                SaveProxy(commonRegedit);
                return true;
            }
            catch (Exception)
            {
                System.Diagnostics.Trace.WriteLine("Save common setting to registry failed");
                return false;
            }
            finally
            {
                commonRegedit.Close();
            }
        }

        /// <summary>
        /// Writes the proxy's current values next to the other common settings in the UserSettings
        /// key.
        /// </summary>
        private void SaveProxy(Regedit regedit)
        {
            regedit.SetValue(ProxyEnabledKey, ProxyEnabled);
            regedit.SetValue(ProxyAddressKey, Proxy.Address);
            regedit.SetValue(ProxyPortKey, Proxy.Port);
            regedit.SetValue(ProxyAuthorizationRequiredKey, Proxy.AuthorizationRequired);
            regedit.SetValue(ProxyLoginKey, Proxy.Login);
            // The proxy password is written encrypted; an empty one as an empty blob, which loads
            // back as no password.
            regedit.SetValue(ProxyPasswordKey, ProtectOrEmpty(Proxy.Password));
        }

        private static byte[] ProtectOrEmpty(string password)
        {
            return string.IsNullOrEmpty(password) ? new byte[0] : password.ProtectByDPAPI();
        }

        private bool SaveAccountsSettings(string generalPathKey)
        {
            string accountsKeyString = GetRegistryPath(generalPathKey) + "\\Accounts";
            // The whole Accounts subtree is deleted first, so index entries left over from a
            // longer earlier list can't remain beside the new counts.
            Regedit.RemoveCurrentUserSubkeyTree(accountsKeyString);

            var accountsRegedit = new Regedit(accountsKeyString, RegistryHive.CurrentUser);
            try
            {
                accountsRegedit.Open(true);

                // Each site's count and entries are written with the same zero-based indexing that
                // LoadAccounts reads. YoutubeAccounts and the other filters are evaluated again on
                // every access in these loops.
                accountsRegedit.SetValue(YoutubeAccountsCountString, YoutubeAccounts.Count);
                for (int i = 0; i < YoutubeAccounts.Count; i++)
                {
                    accountsRegedit.SetValue(string.Format(YoutubeAccountLoginString, i), YoutubeAccounts[i].Login);
                    accountsRegedit.SetValue(string.Format(YoutubeAccountPasswordString, i), YoutubeAccounts[i].Password.ProtectByDPAPI());
                }

                accountsRegedit.SetValue(FacebookAccountsCountString, FacebookAccounts.Count);
                for (int i = 0; i < FacebookAccounts.Count; i++)
                {
                    accountsRegedit.SetValue(string.Format(FacebookAccountLoginString, i), FacebookAccounts[i].Login);
                    accountsRegedit.SetValue(string.Format(FacebookAccountPasswordString, i), FacebookAccounts[i].Password.ProtectByDPAPI());
                }

                accountsRegedit.SetValue(NicovideoAccountsCountString, NicovideoAccounts.Count);
                for (int i = 0; i < NicovideoAccounts.Count; i++)
                {
                    accountsRegedit.SetValue(string.Format(NicovideoAccountLoginString, i), NicovideoAccounts[i].Login);
                    accountsRegedit.SetValue(string.Format(NicovideoAccountPasswordString, i), NicovideoAccounts[i].Password.ProtectByDPAPI());
                }

                return true;
            }
            catch (Exception)
            {
                System.Diagnostics.Trace.WriteLine("Save account settings failed");
                return false;
            }
            finally
            {
                accountsRegedit.Close();
            }
        }

        /// <summary>
        /// Trims the folder list itself to MaxSavedFolders before joining, so saving also
        /// shortens the in-memory list.
        /// </summary>
        private string SavedFoldersIntoOneString(List<string> folders)
        {
            // For example, eight folders with MaxSavedFolders 5 lose indexes 5 to 7 from the
            // caller's list before anything is joined.
            if (folders.Count > MaxSavedFolders)
            {
                folders.RemoveRange(MaxSavedFolders, folders.Count - MaxSavedFolders);
            }

            var builder = new StringBuilder();
            // Each folder is followed by the separator, so the text ends with one; the loader's
            // RemoveEmptyEntries discards the empty piece after it.
            foreach (string folderPath in folders)
            {
                builder.Append(folderPath);
                builder.Append(SavedFoldersSeparator);
            }

            // Invalid path characters become spaces in the joined text, the same replacement the
            // loader applies.
            char[] invalidChars = Path.GetInvalidPathChars();
            foreach (char invalidCharacter in invalidChars)
            {
                builder.Replace(invalidCharacter, ' ');
            }
            return builder.ToString();
        }
        #endregion
    }
}
