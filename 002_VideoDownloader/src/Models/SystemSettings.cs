/*
 * Holds application-wide settings as a lazily created singleton that is read from the registry on
 * first access to `Instance`. The registry location comes from an appSettings entry in the
 * application configuration. Culture and the realtime-extract flag are read from
 * `HKEY_LOCAL_MACHINE`, while window geometry, connection checks, thread count and the changelog
 * URL are read from and saved to a `SystemSettings` subkey under `HKEY_CURRENT_USER`.
 * `SaveToRegistry` writes only the current-user values back and raises `SettingsSaved` after every
 * write has succeeded.
 */
namespace VideoDownloader.Models
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Windows;

    using Microsoft.Win32;

    using VideoDownloader.Enums;
    using Common.Tools;
    using VideoDownloader.Tools;

    public sealed class SystemSettings
    {
        #region Constants and Fields

        /// <summary>
        /// This is the name of an appSettings entry, not a registry path; `GetRegistryPath`
        /// resolves it to the actual path.
        /// </summary>
        private const string GeneralRegistryKey = "GeneralRegistryPath";
        private const string LocalMachineRegistryPath = @"SOFTWARE\Dravoto\DorteTra\SystemSettings";
        private const string CultureKey = "Culture";
        private const string ChangelogURLKey = "ChangelogURL";
        private const string WidthKey = "MainViewWidth";
        private const string HeightKey = "MainViewHeight";
        private const string TopKey = "MainViewTop";
        private const string LeftKey = "MainViewLeft";
        private const string ThreadCountsKey = "ThreadCounts";
        private const string IsMaximizedKey = "IsMaximized";
        private const string CheckConnectionTimeKey = "ConnectionCheckTime";
        private const string CheckConnectionAttemptsKey = "ConnectionCheckAttempts";
        private const string UseRealtimeExtractIfAvailableKey = "UseRealTimeExtract";


        /// <summary>
        /// The value is in seconds. It is stored in the registry as a number and converted to and
        /// from a `TimeSpan`.
        /// </summary>
        private const double DefaultCheckConnectionTime = 30.0;
        private const int DefaultConnectionCheckAttempts = 6;
        private const int DefaultThreadCounts = 4;
        private const bool DefaultValueUseRealtimeExtract = false;
        private const string DefaultChangelogURL = "http://www.app-site.example/downloader_changelog/?from=app";

        private static readonly Size DefaultSize = new Size(970, 630);
        private static readonly Point DefaultPosition = new Point(-1, -1);

        #endregion

        #region Public Events

        /// <summary>
        /// Raised only when every registry write in `SaveToRegistry` has completed without an
        /// exception.
        /// </summary>
        public event SettingsSavedEventHandler SettingsSaved;

        private void OnSettingsSaved(EventArgs e)
        {
            // Copying the delegate to a local means a subscriber removed on another thread between
            // the null check and the call cannot cause a null invocation.
            var handler = SettingsSaved;
            if (handler != null) handler(this, e);
        }

        #endregion

        #region Constructors and Destructors

        private SystemSettings()
        {
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Can be `null` when the configuration has no registry path entry, because
        /// `GetSettingsFromRegistry` then returns `null`.
        /// </summary>
        public static SystemSettings Instance
        {
            get { return SingletonNested.Instance; }
        }

        #endregion

        public string Culture { get; set; }

        public Size MainViewSize { get; set; }

        public Point MainViewPosition { get; set; }

        public bool IsMaximized { get; set; }


        public TimeSpan CheckConnectionTime { get; set; }
        public int CheckConnectionAttempts { get; set; }

        public int ThreadCounts { get; set; }

        public string ChangelogURL { get; set; }

        public bool UseRealtimeExtractIfAvailable { get; set; }

        /// <summary>
        /// `Culture` and `UseRealtimeExtractIfAvailable` are not written here, since they are read
        /// from the local-machine key. Any failure is traced and swallowed, in which case
        /// `SettingsSaved` is not raised. The key is closed in every case.
        /// </summary>
        public void SaveToRegistry()
        {
            Trace.WriteLine("Saving settings to registry");

            string registryRoot = GetRegistryPath(GeneralRegistryKey) + @"\SystemSettings";
            var regedit = new Regedit(registryRoot, RegistryHive.CurrentUser);
            try
            {
                regedit.Open(true);
                regedit.SetValue(SystemSettings.WidthKey, MainViewSize.Width);
                regedit.SetValue(SystemSettings.HeightKey, MainViewSize.Height);
                regedit.SetValue(SystemSettings.LeftKey, MainViewPosition.X);
                regedit.SetValue(SystemSettings.TopKey, MainViewPosition.Y);
                regedit.SetValue(SystemSettings.IsMaximizedKey, IsMaximized);

                // The time is stored as total seconds. For example, 30 seconds is written as 30.0
                // and read back through `TimeSpan.FromSeconds`.
                regedit.SetValue(SystemSettings.CheckConnectionTimeKey, CheckConnectionTime.TotalSeconds);
                regedit.SetValue(SystemSettings.CheckConnectionAttemptsKey, CheckConnectionAttempts);

                regedit.SetValue(SystemSettings.ThreadCountsKey, ThreadCounts);

                regedit.SetValue(SystemSettings.ChangelogURLKey, ChangelogURL);
                OnSettingsSaved(new EventArgs());
            }
            catch (Exception)
            {
                Trace.WriteLine("Save common setting to registry failed");
            }
            finally
            {
                regedit.Close();
            }
        }

        /// <summary>
        /// `AppSettingsReader.GetValue` throws when the entry is missing. That error is traced and
        /// turned into an empty string, which callers treat as "no registry path".
        /// </summary>
        private static string GetRegistryPath(string key)
        {
            var appSettingsReader = new AppSettingsReader();
            try
            {
                return appSettingsReader.GetValue(key, typeof (String)).ToString();
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
                return string.Empty;
            }
        }

        private static SystemSettings GetSettingsFromRegistry()
        {
            var settings = new SystemSettings();
            var registryPath = GetRegistryPath(SystemSettings.GeneralRegistryKey);
            if (String.IsNullOrEmpty(registryPath))
            {
                return null;
            }
            InitializeSettings(registryPath, settings);

            return settings;
        }

        /// <summary>
        /// Local-machine settings are loaded first because `Culture` must already be set before the
        /// default changelog link is localized further down. Unlike saving, read errors are
        /// rethrown, so a failure here makes the singleton's initialization fail.
        /// </summary>
        private static void InitializeSettings(string registryPath, SystemSettings settings)
        {
            string registryRoot = registryPath + @"\SystemSettings";
            var regedit = new Regedit(registryRoot, RegistryHive.CurrentUser);
            try
            {
                regedit.Open(writable: false);
                LoadLocalMachineSettings(settings);
                settings.IsMaximized = regedit.GetValue(IsMaximizedKey, false);

                var width = regedit.GetValue(WidthKey, DefaultSize.Width);
                var height = regedit.GetValue(HeightKey, DefaultSize.Height);
                settings.MainViewSize = new Size(width, height);

                var left = regedit.GetValue(LeftKey, DefaultPosition.X);
                var top = regedit.GetValue(TopKey, DefaultPosition.Y);

                var checkConnectionTime = regedit.GetValue(CheckConnectionTimeKey, DefaultCheckConnectionTime);
                settings.CheckConnectionTime = TimeSpan.FromSeconds(checkConnectionTime);

                settings.CheckConnectionAttempts = regedit.GetValue(CheckConnectionAttemptsKey, DefaultConnectionCheckAttempts);

                settings.ThreadCounts = regedit.GetValue(ThreadCountsKey, DefaultThreadCounts);

                var changelog = regedit.GetValue(ChangelogURLKey, DefaultChangelogURL);
                // Only the default link is localized; a custom URL stored in the registry is kept
                // verbatim.
                if (changelog == DefaultChangelogURL)
                {
                    changelog = MakeChangelogLink(new CultureInfo(settings.Culture), changelog);
                }

                settings.ChangelogURL = changelog;
                settings.MainViewPosition = new Point(left, top);
            }
            catch (Exception)
            {
                Trace.WriteLine("Couldn't read general settings from registry");
                throw;
            }
            finally
            {
                regedit.Close();
            }
        }

        /// <summary>
        /// Reads culture and the realtime-extract flag from a read-only `HKEY_LOCAL_MACHINE` key.
        /// If the key is absent, `rkey` is `null` and the resulting exception lands in the catch
        /// block, which applies `en_US` and `false`.
        /// </summary>
        private static void LoadLocalMachineSettings(SystemSettings settings)
        {
            RegistryKey rkey = null;
            bool cultureIsSupported;
            try
            {
                rkey = Registry.LocalMachine.OpenSubKey(LocalMachineRegistryPath, writable: false);

                var culture = (string)rkey.GetValue(CultureKey);

                // A stored culture counts as supported only if it equals the description text of
                // some `SupportedCulture` value; anything else, including `null`, falls back to
                // `en_US`.
                cultureIsSupported =
                                    Enum.GetValues(typeof(SupportedCulture)).Cast<SupportedCulture>()
                                    .Any(supportedCulture => supportedCulture.GetDescription() == culture);
                
                if (!cultureIsSupported)
                {
                    culture = SupportedCulture.en_US.GetDescription();
                }

                settings.Culture = culture;
                // `Convert.ToBoolean` returns `false` for a missing value (`null`).
                settings.UseRealtimeExtractIfAvailable = Convert.ToBoolean(rkey.GetValue(UseRealtimeExtractIfAvailableKey));
            }
            catch (Exception)
            {
                settings.Culture = SupportedCulture.en_US.GetDescription();
                settings.UseRealtimeExtractIfAvailable = DefaultValueUseRealtimeExtract;
            }
            finally
            {
                rkey?.Close();
            }
        }

        /// <summary>
        /// For cultures whose name starts with `"en"`, the base link is returned unchanged. For
        /// other cultures, the last two letters of the culture name are lowercased and inserted as
        /// a path segment. For example, `"de-DE"` becomes `"de"` and `"pt-BR"` becomes `"br"`.
        /// </summary>
        private static string MakeChangelogLink(CultureInfo culture, string baseLink)
        {
            var link = culture.Name;
            var result = baseLink;
            if (!culture.Name.StartsWith("en"))
            {
                if (link.Length >= 2)
                {
                    link = link.Substring(link.Length - 2, 2).ToLower();
                }
                result = "http://www.app-site.example/" + link + "/downloader_changelog/?from=app";
            } 
            return result;
        }

        #region Nested Classes

        /// <summary>
        /// The static field is initialized on first access to this nested class, so the registry is
        /// read once, when `Instance` is first used.
        /// </summary>
        private class SingletonNested
        {
            internal static readonly SystemSettings Instance = GetSettingsFromRegistry();

        }
        public delegate void SettingsSavedEventHandler(object sender, EventArgs e);

        #endregion
    }
}
