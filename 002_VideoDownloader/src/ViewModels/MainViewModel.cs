using System.Linq;
using Analytics;
using Common;
using Common.Features;
using Common.ViewModels;
using RalsaBex;
using VideoDownloader.Model.Services;
using VideoDownloader.Persistent;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// The main window's view model: the download list and what keeps it across a restart.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel(IBusinessFeature brandingFeature, IUserSettings userSettings, IOptions options,
            DownloadManager downloadManager, WatermarkService watermarkService, ApplicationSettings applicationSettings,
            IAnalytics analytics)
        {
            BrandingFeature = brandingFeature;
            UserSettings = userSettings;
            Options = options;
            DownloadManager = downloadManager;
            WatermarkService = watermarkService;
            ApplicationSettings = applicationSettings;
            Analytics = analytics;
            AutomationViewModel = new AutomationViewModel(userSettings);
        }

        public AutomationViewModel AutomationViewModel { get; }
        public IBusinessFeature BrandingFeature { get; }
        public IUserSettings UserSettings { get; }
        public IOptions Options { get; }
        public DownloadManager DownloadManager { get; }
        public WatermarkService WatermarkService { get; }
        public ApplicationSettings ApplicationSettings { get; }
        public IAnalytics Analytics { get; }

        /// <summary>
        /// Puts the downloads saved unfinished back into the queue, in their order, each at the
        /// action where it stopped; a paused one stays paused.
        /// </summary>
        public void LoadPersistentTasks()
        {
            var persistentManager = new PersistentManager(UserSettings.MainPersistentListFilename);
            persistentManager.LoadState();
            var restored = persistentManager.Tasks.Select(task => task.Restore(this))
                .Where(info => info != null)
                .OrderBy(info => info.QueuePosition)
                .ToList();
            foreach (var info in restored)
            {
                DownloadManager.Add(info.CreateTaskViewModel(), info.QueuePosition);
            }
        }

        /// <summary>
        /// Writes every unfinished download of the queue, with its place in it, for the next start.
        /// </summary>
        public void SavePersistentTasks()
        {
            var persistentManager = new PersistentManager(UserSettings.MainPersistentListFilename);
            persistentManager.ClearAllFiles();
            var tasks = DownloadManager.GetNotParsingTasks().ToList();
            foreach (var task in tasks.Where(task => !task.IsFinished))
            {
                persistentManager.AddTask(task.CreatePersistentTask(tasks.IndexOf(task)));
            }
            persistentManager.SaveState();
        }
    }
}
