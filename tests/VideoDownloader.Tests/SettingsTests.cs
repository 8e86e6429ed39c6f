/*
 * Covers the registry-backed settings: user settings saved and read back through a new instance,
 * application settings read from fixed current-user and local-machine keys, the installation time
 * stamp and the new-user check. The constructor snapshots and empties three fixed keys, and
 * Dispose writes the snapshot back and deletes the tests' own key. xUnit makes a new instance of
 * the class for each test, so every test starts on empty values and the machine's own values
 * return afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Common;
using Common.Tools;
using FMDownloaderSDK;
using Microsoft.Win32;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Services;
using VideoDownloader.Settings;
using Xunit;

namespace VideoDownloader.Tests
{
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// The program's key. Its values, and those of its SystemSettings subkey under both hives,
        /// are the ones saved and cleared.
        /// </summary>
        private const string AppKey = ConstantPaths.WorkDownloaderRegistryKey;
        // The tests' own key; App.config names it as the user settings' GeneralRegistryPath.
        private const string TestsKey = @"SOFTWARE\Dravoto\SettingsTests";
        /// <summary>
        /// One entry per cleared key: hive, path, and each value's data with its registry kind, so
        /// Dispose can write a DWORD back as a DWORD rather than as a string.
        /// </summary>
        private readonly List<(RegistryKey Hive, string Path, Dictionary<string, (object, RegistryValueKind)> Values)> _saved =
            new List<(RegistryKey, string, Dictionary<string, (object, RegistryValueKind)>)>();

        /// <summary>
        /// ApplicationSettings reads fixed keys: their values are kept aside, the keys emptied,
        /// and the values put back afterwards. No handle stays open: under Mono, closing one
        /// handle to a key spoils the others.
        /// </summary>
        public SettingsTests()
        {
            // CreateSubKey creates a key that is missing, so the snapshot also works where the
            // program never ran. Writing under LocalMachine needs rights to that hive.
            foreach (var (hive, path) in new[] { (Registry.CurrentUser, AppKey), (Registry.CurrentUser, AppKey + @"\SystemSettings"), (Registry.LocalMachine, AppKey + @"\SystemSettings") })
            {
                using (var key = hive.CreateSubKey(path))
                {
                    // ToDictionary is eager, so every value is copied out before Clear deletes it.
                    _saved.Add((hive, path, key.GetValueNames().ToDictionary(name => name, name => (key.GetValue(name), key.GetValueKind(name)))));
                    Clear(key);
                }
            }
        }

        public void Dispose()
        {
            foreach (var (hive, path, values) in _saved)
            {
                using (var key = hive.CreateSubKey(path))
                {
                    // Values a test added are removed first, so the key ends up holding only the
                    // snapshot.
                    Clear(key);
                    foreach (var value in values)
                    {
                        key.SetValue(value.Key, value.Value.Item1, value.Value.Item2);
                    }
                }
            }
            // false: a test that never created the tests' key does not make this throw.
            Registry.CurrentUser.DeleteSubKeyTree(TestsKey, false);
        }

        /// <summary>
        /// Deletes values only and keeps subkeys, so clearing the program key leaves its
        /// SystemSettings subkey in place.
        /// </summary>
        private static void Clear(RegistryKey key)
        {
            foreach (var name in key.GetValueNames())
            {
                key.DeleteValue(name);
            }
        }

        [Fact]
        public void UserSettings_SavedValues_ComeBackInANewInstance_SavedWithoutProxyPassword()
        {
            var settings = UserSettings.Instance;
            var folder = @"C:\Videos\" + Guid.NewGuid();
            settings.AutomationOutputFolder = folder;
            settings.MaxDownloads = 3;
            settings.LastSelectedAction = TaskAction.Convert;
            settings.HistoryFormPosition = new Point(10.5, 20);
            settings.LastSelectedVideoFolders.Insert(0, folder);
            settings.Proxy = new Proxy("proxy.test", 3128, "user", string.Empty, true);
            settings.Accounts.Clear();
            settings.Accounts.Add(new Account("login", "secret", SiteID.Facebook));
            // Counts SettingsSaved events; the single SaveToRegistry call below must raise exactly
            // one.
            var saved = 0;
            settings.SettingsSaved += (sender, args) => saved++;

            settings.SaveToRegistry();
            // Reset drops the current instance, so the next Instance reads afresh from the
            // registry, as Assert.NotSame confirms.
            settings.Reset();

            var read = UserSettings.Instance;
            Assert.Equal(1, saved);
            Assert.NotSame(settings, read);
            Assert.Equal((folder, 3, TaskAction.Convert, new Point(10.5, 20), folder), (read.AutomationOutputFolder, read.MaxDownloads, read.LastSelectedAction, read.HistoryFormPosition, read.LastSelectedVideoFolders[0]));
            Assert.Equal(("proxy.test", 3128, "user", "", true), (read.Proxy.Address, read.Proxy.Port, read.Proxy.Login, read.Proxy.Password, read.Proxy.AuthorizationRequired));
            var account = Assert.Single(read.Accounts);
            Assert.Equal(("login", "secret", SiteID.Facebook), (account.Login, account.Password, account.Site));
        }

        [Fact]
        public void ApplicationSettings_ReadsTheRegistry_AndKeepsANewCulture()
        {
            var userId = Guid.NewGuid();
            using (var user = Registry.CurrentUser.OpenSubKey(AppKey, true))
            using (var window = Registry.CurrentUser.OpenSubKey(AppKey + @"\SystemSettings", true))
            using (var machine = Registry.LocalMachine.OpenSubKey(AppKey + @"\SystemSettings", true))
            {
                // Every value is written as a string, even numbers and flags. The assertions show
                // ApplicationSettings parses them: "900.5" becomes 900.5 and "True" becomes true.
                user.SetValue("GUID", userId.ToString());
                user.SetValue("Cohort", "2021-01-06");
                machine.SetValue("Culture", "de-DE");
                machine.SetValue("FileVersion", "5.1.2");
                machine.SetValue("IsStatisticsInstalled", "True");
                window.SetValue("MainViewWidth", "900.5");
                window.SetValue("IsMaximized", "True");
            }

            var settings = new ApplicationSettings(ApplicationSettings.ApplicationType.Release);
            // A stored GUID means this is not a first run. The expected cohort week is the cohort
            // with its day part cut off.
            Assert.Equal((userId, false, "2021-01-06", "2021-01"), (settings.UserID, settings.IsFirstRun, settings.Cohort, settings.CohortWeek));
            Assert.Equal(("de-DE", "5.1.2", true, 900.5, true), (settings.Culture, settings.Version, settings.IsStatisticsInstalled, settings.MainViewSize.Width, settings.IsMaximized));

            // The setter writes through at once: a new instance reads "fr-FR" with no save call in
            // between.
            settings.Culture = "fr-FR";
            Assert.Equal("fr-FR", new ApplicationSettings(ApplicationSettings.ApplicationType.Release).Culture);
        }

        [Fact]
        public void ApplicationSettings_EmptyRegistry_FirstRunKeepsANewUserId_OtherwiseDefaults()
        {
            // The first instance finds no GUID, so it reports a first run and stores a new id. The
            // second instance reads that id and is not a first run.
            var first = new ApplicationSettings(ApplicationSettings.ApplicationType.Release);
            var second = new ApplicationSettings(ApplicationSettings.ApplicationType.Release);

            Assert.Equal((true, false, first.UserID), (first.IsFirstRun, second.IsFirstRun, second.UserID));
            Assert.NotEqual(Guid.Empty, first.UserID);
            // With no stored cohort, the cohort is today's date in yyyy-MM-dd form.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), first.Cohort);
            // With nothing stored, Version falls back to the version of the assembly that holds
            // ApplicationSettings.
            Assert.Equal(("en-US", Assembly.GetAssembly(typeof(ApplicationSettings)).GetName().Version.ToString(), false, false), (first.Culture, first.Version, first.IsStatisticsInstalled, first.UseRealtimeExtractIfAvailable));
            Assert.Equal((new Size(0, 0), false, 0), (first.MainViewSize, first.IsMaximized, first.UpdateAlreadyShownTimes));
        }

        [Fact]
        public void InstallationTimeStamp_IsTheInstallersUnixTime_OrTheProgramFolderDate()
        {
            // The installer's string is read as Unix seconds in UTC and returned in local time. An
            // empty string falls back to the creation time of the program folder, here the test's
            // base directory.
            Assert.Equal(new DateTime(2017, 6, 26, 10, 0, 0, DateTimeKind.Utc).ToLocalTime(), new InstallationTimeStampProvider("1498471200", new FolderInfoService()).GetDateTime());
            Assert.Equal(System.IO.Directory.GetCreationTime(AppDomain.CurrentDomain.BaseDirectory), new InstallationTimeStampProvider(string.Empty, new FolderInfoService()).GetDateTime());
        }

        [Fact]
        public void NewUserChecker_IsTrueOnlyWhenAdvertisementStateIsKept()
        {
            var path = TestsKey + @"\NewUser";
            // The checker is made before its key exists. The assertion after the write shows that
            // IsNewUser looks at the registry on each call.
            var checker = new NewUserChecker(path);
            Assert.False(checker.IsNewUser());

            using (var key = Registry.CurrentUser.CreateSubKey(path))
            {
                // An int is stored as a DWORD. Its presence alone turns the answer to true.
                key.SetValue("AdvertisementState", 1);
            }
            Assert.True(checker.IsNewUser());
        }
    }
}
