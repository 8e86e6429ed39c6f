/*
 * Runs a playlist as a set of VideoTasks that share one place in the parent queue. The playlist's
 * figures are sums or means over its videos. Each video's events call back into StartNext,
 * UpdateAction and UpdateState, so a video that ends its download starts the next one, and the
 * last video to end decides between Finished and Error. The video list is guarded by SyncRoot and
 * read through Snapshot copies, so video methods and their events run outside the lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Analytics;
using Common;
using DownloaderCommon;
using DownloaderCommon.Actions;
using FMDownloaderSDK;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Services;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Model.Tasks
{
    /// <summary>
    /// What a finished playlist reports: how many videos, how long and how large (bytes) they are.
    /// </summary>
    public class PlaylistTaskAnalyticInfo
    {
        public int VideoCount { get; set; }
        public TimeSpan Duration { get; set; }
        public long Size { get; set; }
    }

    /// <summary>
    /// The videos of a playlist, each a VideoTask in the playlist's folder. The playlist takes one
    /// place in the download queue and downloads at most MaxDownloads of its videos at once
    /// (0: all). It ends Finished when every video has ended and one of them has its file, and
    /// Error when all failed.
    /// </summary>
    public class PlaylistTask : ATask
    {
        /// <summary>
        /// When set, its NeedToSuspendExecution flag stops StartNext from starting any more videos.
        /// </summary>
        private readonly IHierarchicalQueueN _parentQueue;
        private readonly List<ISubtask> _subtasks = new List<ISubtask>();

        public PlaylistTask(IHierarchicalQueueN parentQueue, ISubtaskInfo info, PlaylistSelectionResult selectionResult,
            WatermarkService watermarkService, ApplicationSettings applicationSettings, IAnalytics analytics)
            : this(parentQueue, info, selectionResult)
        {
            var realtimeExtract = (info as PlaylistTaskInfo)?.UseRealtimeExtractIfAvailable ?? false;
            foreach (var video in ((ListVideoInfo)selectionResult.AbstractVideoInfo).m_videoInfo)
            {
                var quality = ChooseQuality(video, selectionResult.SelectedQuality);
                if (quality == null) continue;

                var duration = TimeSpan.FromSeconds(video.m_duration);
                // Saved parameters are matched by the number of videos kept so far, so a video
                // skipped for lacking a link takes no slot; past the end of the saved list a video
                // starts afresh.
                var persistent = selectionResult.SubtasksPersistentParameters?.ElementAtOrDefault(_subtasks.Count);
                var videoResult = new VideoSelectionResult(video, new Link(quality, duration), selectionResult.OutputPath,
                    selectionResult.SelectedAction, selectionResult.OutputType, duration,
                    persistent ?? PersistentParameters.NotPersistent, selectionResult.NeedToExportToiTunes, false)
                {
                    VideoQualityInfoMap = new Dictionary<SingleVideoInfo, QualityInfo> { { video, quality } }
                };
                // Each video is a playlist item, so TaskInfo names its file after its title in the
                // playlist's folder; playlist videos get no branding.
                Add(new VideoTask(new TaskInfo(videoResult, realtimeExtract, true), videoResult, null, false,
                    watermarkService, applicationSettings, analytics));
            }
        }

        protected PlaylistTask(IHierarchicalQueueN parentQueue, ISubtaskInfo info, AbstractSelectionResult selectionResult)
            : base(info, selectionResult)
        {
            _parentQueue = parentQueue;
            // A playlist saved while paused comes back paused; Continue then leaves it Paused, and
            // StartNext starts nothing until Resume.
            if (selectionResult.PersistentParameters != null && selectionResult.PersistentParameters.IsPaused)
            {
                State = State.Paused;
            }
        }

        public int MaxDownloads { get; set; }

        public override long Processed => _subtasks.Sum(subtask => subtask.Processed);
        public override double Progress => _subtasks.Count == 0 ? 0 : _subtasks.Average(subtask => subtask.Progress);
        public override double Speed => _subtasks.Sum(subtask => subtask.Speed);

        public override TimeSpan EstimatedTime
        {
            get
            {
                var speed = Speed;
                // Size is in kilobytes and Processed in bytes, hence the division; Speed is in
                // kilobytes a second. Example: 10240 KB in all, 5242880 bytes done and 512 KB/s
                // give 10 seconds.
                return speed > 0
                    ? TimeSpan.FromSeconds(Math.Max(0, Size - Processed / 1024.0) / speed)
                    : TimeSpan.MaxValue;
            }
        }

        public override List<string> TempPathes => _subtasks.SelectMany(subtask => subtask.TempPathes).ToList();

        public override int SpeedLimit
        {
            get { return base.SpeedLimit; }
            set
            {
                // Also kept here so that Add gives videos added later the same limit.
                base.SpeedLimit = value;
                ForEach(subtask => subtask.SpeedLimit = value);
            }
        }

        /// <summary>
        /// Counts videos that hold a running slot, paused ones included.
        /// </summary>
        public override int WorkingTasksCount => Snapshot().Count(subtask => subtask.State == State.Working || subtask.State == State.Paused);

        public void ForEach(Action<ISubtask> action)
        {
            foreach (var subtask in Snapshot())
            {
                action(subtask);
            }
        }

        public int GetCompletedTasksCount() => Snapshot().Count(subtask => subtask.State == State.Finished);

        public int GetFailedTasksCount() => Snapshot().Count(subtask => subtask.State == State.Error);

        public override int Continue(int count)
        {
            lock (SyncRoot)
            {
                if (State == State.Initialized || State == State.Waiting) State = State.Working;
            }
            StartNext();
            UpdateState();
            // The playlist counts as one running item for the queue, however many of its videos
            // run.
            return State == State.Working || State == State.Paused ? 1 : 0;
        }

        public override void Wait()
        {
            lock (SyncRoot)
            {
                if (State == State.Initialized) State = State.Waiting;
            }
        }

        public override void Pause()
        {
            lock (SyncRoot)
            {
                if (State != State.Working) return;
                State = State.Paused;
            }
            // Videos are paused outside the lock: a VideoTask's Pause waits for its worker thread,
            // and that thread's size events reach Snapshot, which needs this lock.
            ForEach(subtask => subtask.Pause());
        }

        public override void Resume()
        {
            lock (SyncRoot)
            {
                if (State != State.Paused) return;
                State = State.Working;
            }
            ForEach(subtask => subtask.Resume());
            // Only paused videos come back through Resume; StartNext then fills the places left
            // with waiting videos.
            StartNext();
        }

        public override void Stop()
        {
            ForEach(subtask => subtask.Stop());
        }

        /// <summary>
        /// The failed videos start over; the playlist waits for a place in the queue again.
        /// </summary>
        public override void Restart()
        {
            foreach (var subtask in Snapshot().Where(subtask => subtask.State == State.Error))
            {
                subtask.Restart();
            }
            lock (SyncRoot)
            {
                Error = null;
                State = State.Waiting;
            }
            // StartNext ignores the restarted videos' own requests unless the playlist is Working,
            // so this event asks the queue to run the playlist again.
            OnQueueItemCompleted();
        }

        public override void Remove(ISubtask subtask)
        {
            subtask.Stop();
            lock (SyncRoot)
            {
                _subtasks.Remove(subtask);
            }
            // Summed again from the remaining videos rather than reduced, since a video's size can
            // change during its download.
            Size = Snapshot().Sum(item => item.Size);
            // The freed place may let a waiting video start, and the removed video may have been
            // the last unfinished one.
            StartNext();
            UpdateState();
        }

        public override void MakeFilesHidden()
        {
            ForEach(subtask => subtask.MakeFilesHidden());
        }

        protected void Add(ISubtask subtask)
        {
            _subtasks.Add(subtask);
            Size += subtask.Size;
            subtask.SpeedLimit = SpeedLimit;
            // A video that gives its download place back lets StartNext start the next one; any
            // change in a video's state may change the playlist's action or end the playlist.
            subtask.QueueItemCompleted += (sender, e) => StartNext();
            subtask.StateChanged += (sender, e) =>
            {
                UpdateAction();
                UpdateState();
            };
            subtask.ActionChanged += (sender, e) => UpdateAction();
            subtask.ProgressChanged += (sender, e) => OnProgressChanged();
            subtask.SizeChanged += (sender, e) => Size = Snapshot().Sum(item => item.Size);
        }

        /// <summary>
        /// The highest frame that is not above the playlist quality's, else the lowest frame; the
        /// audio link for sound only. Null when the video has no link.
        /// </summary>
        private static QualityInfo ChooseQuality(SingleVideoInfo video, PlaylistQuality quality)
        {
            if (quality == PlaylistQuality.SoundOnly && video.AudioLink != null)
            {
                return video.AudioLink;
            }
            var byHeight = video.VideoLink.OrderByDescending(link => link.m_video.Height).ToList();
            var height = quality == PlaylistQuality.SoundOnly || quality == PlaylistQuality.Unable
                ? int.MaxValue
                : quality.GetVideoSize().Height;
            // Example: with 1080, 720 and 360 links, a 480 quality picks 360 and a 240 quality
            // falls back to 360, the lowest; sound only without an audio link, or Unable, picks
            // 1080.
            return byHeight.FirstOrDefault(link => link.m_video.Height <= height) ?? byHeight.LastOrDefault();
        }

        private List<ISubtask> Snapshot()
        {
            lock (SyncRoot)
            {
                return _subtasks.ToList();
            }
        }

        /// <summary>
        /// Starts waiting videos while the playlist works and has places left; gives the playlist's
        /// place in the queue back once none is left to download.
        /// </summary>
        private void StartNext()
        {
            if (State != State.Working || (_parentQueue != null && _parentQueue.NeedToSuspendExecution)) return;

            var subtasks = Snapshot();
            var downloading = subtasks.Count(IsDownloading);
            // Videos that are converting don't count against MaxDownloads, so with a limit of 1
            // the next download starts while the previous video converts. Continue returns 1 for a
            // video it started.
            foreach (var subtask in subtasks.Where(subtask => subtask.State == State.Initialized || subtask.State == State.Waiting))
            {
                if (MaxDownloads > 0 && downloading >= MaxDownloads) break;
                downloading += subtask.Continue(0);
            }

            // Counted again because Continue has changed states; with no download running, the
            // playlist gives its queue place back even while videos still convert.
            if (subtasks.Count(IsDownloading) == 0)
            {
                OnQueueItemCompleted();
            }
        }

        private static bool IsDownloading(ISubtask subtask)
        {
            // Paused downloads keep their place, so resuming them needs no new one.
            return subtask.CurrentAction == TaskAction.Download && (subtask.State == State.Working || subtask.State == State.Paused);
        }

        /// <summary>
        /// The playlist downloads while one of its videos has a download left; after that it is
        /// at the action of its first unfinished video.
        /// </summary>
        private void UpdateAction()
        {
            var unfinished = Snapshot().Where(subtask => subtask.State != State.Finished && subtask.State != State.Error).ToList();
            // Example: one video converting and one downloading give Download; one converting and
            // one extracting give the first one's Convert; all ended gives Download.
            CurrentAction = unfinished.Count == 0 || unfinished.Any(subtask => subtask.CurrentAction == TaskAction.Download)
                ? TaskAction.Download
                : unfinished[0].CurrentAction;
        }

        private void UpdateState()
        {
            var subtasks = Snapshot();
            // Nothing is decided while any video is still unfinished.
            if (subtasks.Any(subtask => subtask.State != State.Finished && subtask.State != State.Error)) return;

            var finished = subtasks.Where(subtask => subtask.State == State.Finished).ToList();
            lock (SyncRoot)
            {
                // A playlist that was never started or has already ended stays as it is, so
                // Completed is raised only once.
                if (State == State.Finished || State == State.Error || State == State.Initialized) return;
                // When every video failed, the playlist takes the first one's error; an empty
                // started playlist falls through to Finished.
                if (finished.Count == 0 && subtasks.Count > 0)
                {
                    Error = subtasks[0].Error;
                    State = State.Error;
                    return;
                }
                State = State.Finished;
            }
            OnCompleted(new PlaylistTaskAnalyticInfo
            {
                VideoCount = finished.Count,
                Duration = TimeSpan.FromTicks(finished.Sum(subtask => subtask.Info.Duration.Ticks)),
                Size = finished.Where(subtask => File.Exists(subtask.Info.OutputName)).Sum(subtask => new FileInfo(subtask.Info.OutputName).Length)
            });
        }
    }
}
