using System;
using System.Collections.Generic;
using DownloaderCommon;
using DownloaderCommon.Actions;
using DownloaderCommon.CustomEventArgs;
using FMDownloaderSDK;
using VideoDownloader.Model.CustomEventArgs;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Models;

namespace VideoDownloader.Model.Tasks
{
    /// <summary>
    /// A download with what follows it (conversion, audio extraction). Sizes are in kilobytes,
    /// speeds and speed limits in kilobytes a second (-1: no limit).
    /// </summary>
    public interface ITask : IQueueItem, IQueueItemCompleted, IMultipleActions, IPausable, IWaitable
    {
        ISubtaskInfo Info { get; }
        State State { get; }
        TaskError Error { get; }
        double Size { get; }

        /// <summary>
        /// Bytes downloaded so far.
        /// </summary>
        long Processed { get; }

        /// <summary>
        /// Per cent done.
        /// </summary>
        double Progress { get; }

        double Speed { get; }
        TimeSpan EstimatedTime { get; }
        int SpeedLimit { get; set; }
        List<string> TempPathes { get; }
        Dictionary<SingleVideoInfo, QualityInfo> VideoQualityInfoMap { get; }

        void Stop();
        void Restart();

        /// <summary>
        /// Drops one item of a task made of several and stops it.
        /// </summary>
        void Remove(ISubtask subtask);

        /// <summary>
        /// Gives the output files the hidden attribute.
        /// </summary>
        void MakeFilesHidden();

        event EventHandler<StateChangedEventArgs> StateChanged;
        event EventHandler<CompletedEventArgs> Completed;
        event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        event EventHandler<SizeChangedEventArgs> SizeChanged;

        /// <summary>
        /// The task went on to its next action.
        /// </summary>
        event EventHandler<TaskActionEventArgs> ActionChanged;
    }
}
