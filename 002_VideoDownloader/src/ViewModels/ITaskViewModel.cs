/*
 * Describes a download task as shown in the list. It combines queueing, state, playback, waiting,
 * multiple actions, completion, persistence and pausing from the inherited interfaces, and adds
 * status flags, removal commands, site data and the underlying ITask.
 */
using System;
using System.Windows.Input;
using DownloaderCommon.Actions;
using Common.ViewModels;
using FMDownloaderSDK;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Persistent;

namespace VideoDownloader.ViewModels
{

    public interface ITaskViewModel : IQueueItem, IStatefulProcess, IPlayable, IWaitable,
        IMultipleActions, IQueueItemCompleted,
        IPersistable,
        IPausable
    {
        /// <summary>
        /// SpeedLimit is write-only, so the current limit cannot be read back through this
        /// interface.
        /// </summary>
        int SpeedLimit { set; }
        bool IsFailed { get; }
        bool IsFinished { get; }
        bool IsWorking { get; }
        bool IsPaused { get; }
        bool IsDownloading { get; }
        bool IsAdult { get; }
        bool IsSiteIconShowed { get; set; }
        CoverType CoverType { get; set; }
        void StartAndQueue();
        ITask Task { get; }
        Guid StatisticsTaskId { get; set; }
        SiteID SiteID { get; set; }
        System.Drawing.Bitmap TaskSite { get; }
        string URL { get; }
        string Title { get; }
        ICommand RemoveCommand { get; set; }
        ICommand RemoveSelectedCommand { get; set; }
        ICommand RemoveAllCommand { get; set; }
        ViewModelBase Parent { get; set; }
        void Subscribe(ISubscriber viewModel);
    }
}
