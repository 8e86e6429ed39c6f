using System;
using System.Windows;
using Common.Interfaces;

namespace VideoDownloader.Tools
{
    /// <summary>
    /// Ends the program at once, on its UI thread.
    /// </summary>
    public class QuickVideoDownloaderShutdown : IApplicationShutdown
    {
        private readonly Application _application;

        public QuickVideoDownloaderShutdown(Application application)
        {
            _application = application;
        }

        public void Shutdown()
        {
            _application.Dispatcher.BeginInvoke(new Action(() => _application.Shutdown()));
        }
    }
}
