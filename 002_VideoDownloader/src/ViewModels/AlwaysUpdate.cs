/*
 * Update-page view model that always reports an update after a fixed delay: StartUpdateCheck
 * sleeps six seconds on a background worker, then sets the flag NeedToShow returns and raises the
 * base completion event.
 */
using System.ComponentModel;
using System.Threading;
using Common;
using GAnalytics;
using VideoDownloader.Model;

namespace VideoDownloader.ViewModels
{
    public class AlwaysUpdate : UpdatePageViewModel
    {
        bool _isUpdated;

        public AlwaysUpdate(ApplicationSettings applicationSettings, AnalyticsCollectorBase collector) : base(applicationSettings, collector) { }

        public override bool NeedToShow() { return _isUpdated; }

        public override void StartUpdateCheck()
        {
            var bw = new BackgroundWorker();
            bw.DoWork += (sender, args) => Thread.Sleep(6000);
            // Runs after the sleep, on the starting thread's synchronization context if one
            // exists, so the flag is set before listeners are notified.
            bw.RunWorkerCompleted += (sender, args) =>
            {
                _isUpdated = true;
                OnCheckForUpdateComplete(System.EventArgs.Empty);
            };
            bw.RunWorkerAsync();
        }

        public override void Show() { }

        public override void UnShow() { }
    }
}
