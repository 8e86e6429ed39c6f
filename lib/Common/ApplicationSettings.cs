using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using Common.Tools;
using FmUpdater;

namespace Common
{
    /// <summary>
    /// The running application's settings for a build type, read from the application's registry
    /// key when constructed: the user's id and cohort under the current user (written there on
    /// the first run), the main window's place under its SystemSettings subkey, and what the
    /// installer wrote under the local machine's SystemSettings.
    /// </summary>
    public class ApplicationSettings
    {
        public enum ApplicationType
        {
            Release
        }

        private readonly ApplicationType _applicationType;
        private string _culture;

        public ApplicationSettings(ApplicationType applicationType)
        {
            _applicationType = applicationType;
            Instance = this;

            using (var user = new Regedit(Hive.CurrentUser, RegistryPath).OpenSession())
            using (var window = new Regedit(Hive.CurrentUser, RegistryPath + @"\SystemSettings").OpenReadonlySession())
            using (var machine = new Regedit(Hive.LocalMachine, RegistryPath + @"\SystemSettings").OpenReadonlySession())
            {
                IsFirstRun = user.GetValue("GUID") == null;
                UserID = new Guid(user.GetValue("GUID", Guid.NewGuid().ToString()));
                Cohort = user.GetValue("Cohort", DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                user.SetValue("GUID", UserID);
                user.SetValue("Cohort", Cohort);
                var cohortDay = DateTime.ParseExact(Cohort, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                CohortWeek = cohortDay.Year + "-" + CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(cohortDay, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday).ToString("00");
                // The user's own choice first, then the installer's.
                _culture = user.GetValue("Culture", machine.GetValue("Culture", "en-US"));
                UpdateAlreadyShownTimes = user.GetValue("UpdateAlreadyShownTimes", 0);

                MainViewPosition = new Point(window.GetValue("MainViewLeft", 0d), window.GetValue("MainViewTop", 0d));
                MainViewSize = new Size(window.GetValue("MainViewWidth", 0d), window.GetValue("MainViewHeight", 0d));
                IsMaximized = window.GetValue("IsMaximized", false);

                TargetedVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                Version = machine.GetValue("FileVersion", TargetedVersion);
                UseRealtimeExtractIfAvailable = machine.GetValue("UseRealTimeExtract", false);
                IsStatisticsInstalled = machine.GetValue("IsStatisticsInstalled", false);
            }
        }

        /// <summary>
        /// The settings built last, for code that is not handed them.
        /// </summary>
        public static ApplicationSettings Instance { get; private set; }

        public Guid UserID { get; set; }

        /// <summary>
        /// New for every run of the program.
        /// </summary>
        public Guid SessionId { get; } = Guid.NewGuid();

        /// <summary>
        /// The day of the user's first run (yyyy-MM-dd) and its ISO week (yyyy-ww).
        /// </summary>
        public string Cohort { get; }
        public string CohortWeek { get; }

        /// <summary>
        /// True when this run made the user's id, that is on the first run for this user.
        /// </summary>
        public bool IsFirstRun { get; }

        /// <summary>
        /// The installed version (the installer's FileVersion), and the version this build is.
        /// </summary>
        public string Version { get; set; }
        public string TargetedVersion { get; }

        public AppType CurrentApplication => AppType.VideoDownloader;
        public string CurrentApplicationShortName { get; set; } = "FVD";

        /// <summary>
        /// The application's key, under either hive.
        /// </summary>
        public string RegistryPath => ConstantPaths.WorkDownloaderRegistryKey;

        /// <summary>
        /// The interface language; a new one is kept for the next start.
        /// </summary>
        public string Culture
        {
            get { return _culture; }
            set
            {
                _culture = value;
                using (var user = new Regedit(Hive.CurrentUser, RegistryPath).OpenSession())
                {
                    user.SetValue("Culture", value);
                }
            }
        }

        /// <summary>
        /// Where the main window was last; a size of 0 means none was kept.
        /// </summary>
        public Point MainViewPosition { get; set; }
        public Size MainViewSize { get; set; }
        public bool IsMaximized { get; set; }

        public bool UseRealtimeExtractIfAvailable { get; }

        /// <summary>
        /// Whether the user allowed usage statistics; analytics send nothing while it is false.
        /// </summary>
        public bool IsStatisticsInstalled { get; set; }

        /// <summary>
        /// How many times the update page was shown, kept beside the packs' show counters.
        /// </summary>
        public int UpdateAlreadyShownTimes { get; set; }
    }
}
