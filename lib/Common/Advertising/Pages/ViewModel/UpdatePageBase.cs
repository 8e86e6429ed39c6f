/*
 * Base view model for a page that offers a newer version; subclasses supply the status lookup,
 * texts and image. The status is fetched on a thread-pool task and stored in a field that
 * NeedToShow and the download command read later. Callers should therefore wait for
 * CheckForUpdateComplete, which is raised on that background thread, before asking NeedToShow.
 * Show writes a show count to the current user's registry key and sends an analytics event.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Commands;
using Common.Tools;
using Common.ViewModels;
using FmUpdater;
using GAnalytics;
using GAnalytics.Parameters.Events;
using NLog;

namespace Common.Advertising.Pages.ViewModel
{
    /// <summary>
    /// The "new version" page: StartUpdateCheck asks the update server in the background and
    /// raises CheckForUpdateComplete; the page is to be shown while a newer version is offered, and
    /// its download command opens that version's download address.
    /// </summary>
    public abstract class UpdatePageBase : ViewModelBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        protected readonly ApplicationSettings _applicationSettings;
        private readonly AnalyticsCollectorBase _collector;
        /// <summary>
        /// Null until a check succeeds, and it stays null when GetUpdateStatus throws, so
        /// NeedToShow then returns false.
        /// </summary>
        private UpdateStatus _status;

        protected UpdatePageBase(ApplicationSettings applicationSettings, AnalyticsCollectorBase collector)
        {
            _applicationSettings = applicationSettings;
            _collector = collector;
        }

        public event EventHandler CheckForUpdateComplete;

        public abstract string NewVersionIsAvailable { get; }
        public abstract string ImageSource { get; }
        public abstract string TextForeground { get; }

        /// <summary>
        /// Each read of this property builds a new command object.
        /// </summary>
        public ICommand DownloadCommand => new DelegateCommand(DownloadLatestVersion);

        protected abstract UpdateStatus GetUpdateStatus(CultureInfo culture);

        public virtual bool NeedToShow()
        {
            return _status != null && _status.IsUpdateAvailable;
        }

        public virtual void StartUpdateCheck()
        {
            // Read here on the calling thread, because the thread-pool thread that runs the lookup
            // may have a different UI culture.
            var culture = CultureInfo.CurrentUICulture;
            Task.Run(() =>
            {
                try
                {
                    _status = GetUpdateStatus(culture);
                }
                catch (Exception ex)
                {
                    Logger.Info("No update status: " + ex.Message);
                }
                // Raised after success and after failure alike, on the background thread, so
                // handlers that touch the UI must marshal to its dispatcher.
                OnCheckForUpdateComplete(EventArgs.Empty);
            });
        }

        /// <summary>
        /// Counts the showing in the settings' UpdateAlreadyShownTimes, kept in the registry.
        /// </summary>
        public virtual void Show()
        {
            // The count is raised in memory first and then written, so a count of 2 becomes 3 in
            // both places.
            _applicationSettings.UpdateAlreadyShownTimes++;
            using (var user = new Regedit(Hive.CurrentUser, _applicationSettings.RegistryPath).OpenSession())
            {
                user.SetValue("UpdateAlreadyShownTimes", _applicationSettings.UpdateAlreadyShownTimes);
            }
            // Without a collector the count is still kept, but no event is sent.
            _collector?.Send(new EventHit("UpdatePage", "show"));
        }

        public virtual void UnShow()
        {
        }

        protected virtual void DownloadLatestVersion()
        {
            // Does nothing before a successful check or when the status has no download address.
            if (_status?.DownloadUrl == null) return;
            _collector?.Send(new EventHit("UpdatePage", "download"));
            new UrlOpener().Open(_status.DownloadUrl);
        }

        protected void OnCheckForUpdateComplete(EventArgs e)
        {
            CheckForUpdateComplete?.Invoke(this, e);
        }
    }
}
