using System;
using System.Drawing;
using Common.ViewModels;
using FMDownloaderSDK;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// A download saved unfinished, as the restore list shows it; its row is made only when it is
    /// restored.
    /// </summary>
    public class PersistentDownloadInfoViewModel : ViewModelBase
    {
        private readonly Func<ITaskViewModel> _createTaskViewModel;

        public PersistentDownloadInfoViewModel(MainViewModel mainViewModel, SiteID siteID, Bitmap siteIcon, string title,
            string url, Func<ITaskViewModel> createTaskViewModel, int queuePosition)
        {
            MainViewModel = mainViewModel;
            SiteID = siteID;
            SiteIcon = siteIcon;
            Title = title;
            Url = url;
            _createTaskViewModel = createTaskViewModel;
            QueuePosition = queuePosition;
        }

        public MainViewModel MainViewModel { get; }
        public SiteID SiteID { get; }
        public Bitmap SiteIcon { get; }
        public string Url { get; }

        /// <summary>
        /// Where the download stood in the queue when it was saved.
        /// </summary>
        public int QueuePosition { get; }

        public ITaskViewModel CreateTaskViewModel()
        {
            return _createTaskViewModel();
        }
    }
}
