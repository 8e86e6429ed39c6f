/*
 * Holds what every row of the download list shares and declares what each kind of row must supply:
 * its task, state, current action and queue control such as start, pause, resume and continue.
 * Subclasses fill the protected properties (URL, cover, duration, error) and call
 * OnQueueItemCompleted so that listeners of QueueItemCompleted learn a queue item ended. The
 * tracked setters raise PropertyChanged so bound views refresh. SaveCover writes a cover as a PNG
 * file in the persistent folder and returns its path.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Input;
using Common.Commands;
using Common.ViewModels;
using DownloaderCommon;
using FMDownloaderSDK;
using VideoDownloader.Enums;
using VideoDownloader.Model.Enums;
using CoverType = VideoDownloader.Model.Enums.CoverType;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Models;
using VideoDownloader.Persistent;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// A row of the download list: what every row shows (site, title, cover, error) and the queue
    /// calls that each kind of row answers in its own way.
    /// </summary>
    public abstract class ElementViewModel : ViewModelBase, ITaskViewModel
    {
        /// <summary>
        /// Site icons start visible; a row hides its icon only when IsSiteIconShowed is set to
        /// false.
        /// </summary>
        private bool _isSiteIconShowed = true;
        private CoverType _coverType;
        private TimeSpan _duration;
        private TaskError _error;

        public abstract ITask Task { get; }
        public abstract State State { get; set; }
        public abstract TaskAction CurrentAction { get; set; }
        public abstract int SpeedLimit { set; }
        public abstract bool IsFailed { get; }
        public abstract bool IsFinished { get; }
        public abstract bool IsWorking { get; }
        public abstract bool IsPaused { get; }
        public abstract bool IsDownloading { get; }
        public abstract int WorkingTasksCount { get; }

        public bool IsAdult { get; protected set; }
        public string URL { get; protected set; }
        public SiteID SiteID { get; set; }
        /// <summary>
        /// Computed from SiteID on every read, so a new SiteID gives a new icon, though setting
        /// SiteID raises no change notice for TaskSite.
        /// </summary>
        public Bitmap TaskSite => SiteID.GetSiteThumbnail();
        /// <summary>
        /// Each row gets a fresh identifier when it is built, unless another is assigned
        /// afterwards.
        /// </summary>
        public Guid StatisticsTaskId { get; set; } = Guid.NewGuid();
        public Bitmap Cover { get; protected set; }

        /// <summary>
        /// The cover in the size it was loaded; a saved task keeps this one.
        /// </summary>
        public Bitmap OriginalSizeCover { get; protected set; }

        public ViewModelBase Parent { get; set; }
        public ICommand RemoveCommand { get; set; }
        public ICommand RemoveSelectedCommand { get; set; }
        public ICommand RemoveAllCommand { get; set; }
        /// <summary>
        /// A new command is built on every read; each one calls this row's Stop.
        /// </summary>
        public ICommand StopCommand => new DelegateCommand(Stop);

        public bool IsSiteIconShowed
        {
            get { return _isSiteIconShowed; }
            set
            {
                // Setting the same value again raises no change notice.
                if (value == _isSiteIconShowed) return;
                _isSiteIconShowed = value;
                OnPropertyChanged("IsSiteIconShowed");
            }
        }

        public CoverType CoverType
        {
            get { return _coverType; }
            set
            {
                if (value == _coverType) return;
                _coverType = value;
                OnPropertyChanged("CoverType");
            }
        }

        public TimeSpan Duration
        {
            get { return _duration; }
            protected set
            {
                if (value == _duration) return;
                _duration = value;
                OnPropertyChanged("Duration");
            }
        }

        public TaskError Error
        {
            get { return _error; }
            protected set
            {
                // There is no equality check, so assigning the same error again still notifies the
                // view.
                _error = value;
                OnPropertyChanged("Error");
            }
        }

        public abstract void Start(object parameters = null);
        public abstract void Stop();
        public abstract void Pause();
        public abstract void Resume();
        public abstract void Wait();
        public abstract void Restart();
        public abstract int Continue(int count);
        public abstract void StartAndQueue();
        public abstract void Subscribe(ISubscriber viewModel);
        public abstract IPersistentTask CreatePersistentTask(int queuePosition);

        public event EventHandler QueueItemCompleted;

        /// <summary>
        /// C# lets only the declaring class invoke an event, so subclasses raise QueueItemCompleted
        /// through this method; with no subscribers nothing happens.
        /// </summary>
        protected void OnQueueItemCompleted(object sender, EventArgs e)
        {
            QueueItemCompleted?.Invoke(sender, e);
        }

        /// <summary>
        /// Writes the cover beside the saved tasks and gives its path; null without a cover.
        /// </summary>
        protected string SaveCover(Bitmap cover)
        {
            if (cover == null) return null;
            // Makes sure the folder exists before saving; it does nothing when the folder is
            // already there.
            Directory.CreateDirectory(UserSettings.DefaultPersistentPath);
            // A new GUID in "N" form, 32 hex digits without hyphens, names each file, so saving
            // the same row twice writes two separate files.
            var path = Path.Combine(UserSettings.DefaultPersistentPath, Guid.NewGuid().ToString("N") + ".png");
            // The picture is written as PNG whatever format it was loaded in.
            cover.Save(path, ImageFormat.Png);
            return path;
        }
    }
}
