/*
 * Runs one video through a background worker thread: a download into the temporary file, then
 * either a move to the output name or an ffmpeg conversion. Each run gets a fresh cancellation
 * source. Pause, Stop and Restart cancel it, and a worker that sees its own token cancelled ends
 * without changing state or raising events. The temporary file survives a pause, so the next run
 * asks the server only for the missing bytes. When the download step ends, QueueItemCompleted
 * gives the download place back, so a playlist can start another video while this one converts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Analytics;
using Common;
using Common.Features;
using DownloaderCommon;
using FMDownloaderSDK;
using VideoDownloader.Enums;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Services;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Models;

namespace VideoDownloader.Model.Tasks
{
    /// <summary>
    /// Downloads one video's media link into a temporary file, then moves it to its output name,
    /// or hands it to ffmpeg to convert it or to extract its audio. A paused download goes on from
    /// where it stopped.
    /// </summary>
    public class VideoTask : ATask
    {
        private const int BufferSize = 64 * 1024;
        private static readonly TimeSpan ReportInterval = TimeSpan.FromMilliseconds(250);
        /// <summary>
        /// Matches ffmpeg's progress lines, such as time=00:01:30.50, into hours, minutes and
        /// seconds.
        /// </summary>
        private static readonly Regex FfmpegTime = new Regex(@"time=(\d+):(\d+):(\d+(\.\d+)?)");

        private readonly QualityInfo _link;
        private readonly bool _addBranding;
        private readonly WatermarkService _watermarkService;
        private CancellationTokenSource _cancellation = new CancellationTokenSource();
        private Thread _worker;

        public VideoTask(ISubtaskInfo info, VideoSelectionResult selectionResult, IBusinessFeature brandingFeature,
            bool addBranding, WatermarkService watermarkService, ApplicationSettings applicationSettings, IAnalytics analytics)
            : base(info, selectionResult)
        {
            var taskInfo = info as TaskInfo;
            // The page's audio link replaces the chosen quality only for an audio extraction with
            // realtime extract on.
            _link = taskInfo != null && taskInfo.UseRealtimeExtractIfAvailable && taskInfo.SelectedAction == TaskAction.ExtractAudio && taskInfo.AudioLink != null
                ? taskInfo.AudioLink
                : selectionResult.QualityInfo;
            _addBranding = addBranding;
            _watermarkService = watermarkService;
            // Kept in kilobytes from the link's size in bytes; Download replaces it with the
            // server's figure.
            Size = _link.m_size / 1024.0;
            if (TempPathes.Count == 0)
            {
                // A saved task brings its temporary file back, which lets Download resume it; a
                // new task gets a unique name in the system temp folder.
                TempPathes.Add(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".part"));
            }
            var persistent = selectionResult.PersistentParameters;
            if (persistent != null && (persistent.IsFinished || persistent.IsPaused))
            {
                // Raised before any handler can be attached, so the owner learns of this state
                // only by reading it.
                State = persistent.IsFinished ? State.Finished : State.Paused;
            }
        }

        public override int WorkingTasksCount
        {
            get { return State == State.Working || State == State.Paused ? 1 : 0; }
        }

        public override int Continue(int count)
        {
            lock (SyncRoot)
            {
                if (State == State.Initialized || State == State.Waiting)
                {
                    // Under the lock, so two calls can't start two workers; Run sets Working, so a
                    // started video returns 1.
                    Run();
                }
                return WorkingTasksCount;
            }
        }

        public override void Wait()
        {
            lock (SyncRoot)
            {
                if (State == State.Initialized) State = State.Waiting;
            }
        }

        /// <summary>
        /// Only a download pauses; a conversion runs to its end. The task is paused once its
        /// transfer has stopped.
        /// </summary>
        public override void Pause()
        {
            lock (SyncRoot)
            {
                if (State != State.Working || CurrentAction != TaskAction.Download) return;
                // Cancelling aborts the web request; the worker then returns without touching the
                // state.
                _cancellation.Cancel();
            }
            // Joined outside the lock, because the worker takes SyncRoot before it ends and could
            // not finish while Pause held it.
            _worker?.Join();
            lock (SyncRoot)
            {
                Speed = 0;
                State = State.Paused;
            }
        }

        public override void Resume()
        {
            // Waits for a worker still ending after a pause, so two runs never write the temporary
            // file at once.
            _worker?.Join();
            lock (SyncRoot)
            {
                if (State == State.Paused) Run();
            }
        }

        public override void Stop()
        {
            // Aborts the transfer or kills ffmpeg; the worker then ends with no new state and no
            // event.
            _cancellation.Cancel();
        }

        /// <summary>
        /// Starts a failed task over from the download, and asks the queue for a place.
        /// </summary>
        public override void Restart()
        {
            Stop();
            _worker?.Join();
            lock (SyncRoot)
            {
                // The partial file is deleted, so the next download starts at byte 0 instead of
                // resuming.
                DeleteTempFiles();
                Processed = 0;
                Progress = 0;
                Error = null;
                CurrentAction = TaskAction.Download;
                State = State.Waiting;
            }
            // Asks the queue, or a playlist's StartNext, for a place to run again.
            OnQueueItemCompleted();
        }

        public override void Remove(ISubtask subtask)
        {
        }

        public override void MakeFilesHidden()
        {
            if (File.Exists(Info.OutputName))
            {
                File.SetAttributes(Info.OutputName, File.GetAttributes(Info.OutputName) | FileAttributes.Hidden);
            }
        }

        private void Run()
        {
            // A cancelled source stays cancelled, so each run needs a new one; each worker keeps
            // its own token, so an old worker still sees its own run as cancelled.
            _cancellation = new CancellationTokenSource();
            var token = _cancellation.Token;
            State = State.Working;
            // A background thread, so an unfinished download doesn't keep the process alive.
            _worker = new Thread(() => Work(token)) { IsBackground = true };
            _worker.Start();
        }

        private void Work(CancellationToken token)
        {
            try
            {
                // A task saved after its download goes straight to its conversion.
                if (CurrentAction == TaskAction.Download)
                {
                    Download(token);
                    lock (SyncRoot)
                    {
                        // A pause that came just as the transfer ended must not move the task on
                        // to conversion.
                        if (token.IsCancellationRequested) return;
                        CurrentAction = Info.SelectedAction.ToLastTaskAction();
                    }
                    // The download place is given back before the conversion starts.
                    OnQueueItemCompleted();
                }

                // Still Download when the chosen action needs no conversion, so the file is only
                // moved.
                if (CurrentAction == TaskAction.Download)
                {
                    MoveToOutput();
                }
                else
                {
                    Convert(token);
                }
            }
            catch (Exception ex)
            {
                lock (SyncRoot)
                {
                    // A cancelled run ends in an aborted request or an OperationCanceledException,
                    // which is not reported as an error.
                    if (token.IsCancellationRequested) return;
                    Error = ErrorOf(ex);
                    Speed = 0;
                    State = State.Error;
                }
                OnQueueItemCompleted();
                return;
            }

            lock (SyncRoot)
            {
                if (token.IsCancellationRequested) return;
                Progress = 100;
                Speed = 0;
                EstimatedTime = TimeSpan.Zero;
                State = State.Finished;
            }
            OnProgressChanged();
            OnCompleted(null);
            OnQueueItemCompleted();
        }

        private TaskError ErrorOf(Exception ex)
        {
            // The error type follows the step that was running. A WebException during the download
            // is a connection problem; any other failure in the download or in the final move,
            // such as a disk error, is a save problem.
            switch (CurrentAction)
            {
                case TaskAction.Convert:
                    return new TaskError(TaskErrorType.Conversion, TaskErrorDescription.ConversionFailed);
                case TaskAction.Extract:
                    return new TaskError(TaskErrorType.Extract, TaskErrorDescription.CannotExtractAudio);
                default:
                    return new TaskError(TaskErrorType.Download,
                        ex is WebException ? TaskErrorDescription.ConnectionProblem : TaskErrorDescription.SaveFileProblem);
            }
        }

        /// <summary>
        /// Asks for the rest of a temporary file that a pause or a restart left; a server that
        /// sends the whole file again overwrites it.
        /// </summary>
        private void Download(CancellationToken token)
        {
            var tempPath = TempPathes[0];
            var existing = File.Exists(tempPath) ? new FileInfo(tempPath).Length : 0;
            var request = (HttpWebRequest)WebRequest.Create(_link.m_url);
            // Asks for the bytes from the end of the partial file on; with 4194304 bytes on disk,
            // the range starts at byte 4194304.
            if (existing > 0) request.AddRange(existing);

            // Aborting the request on cancellation unblocks a pending GetResponse or Read.
            using (token.Register(request.Abort))
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                // A server that ignores the range answers with the whole file instead of 206, so
                // the file is rewritten from the start.
                if (response.StatusCode != HttpStatusCode.PartialContent) existing = 0;
                // ContentLength is -1 when the server gives none, and then the link's size is
                // used. Example: 4 MB on disk plus 6 MB sent give 10 MB, a Size of 10240 KB.
                var total = response.ContentLength < 0 ? _link.m_size : existing + response.ContentLength;
                Size = total / 1024.0;
                // Progress carries on from the bytes already on disk.
                Processed = existing;

                using (var input = response.GetResponseStream())
                using (var output = new FileStream(tempPath, existing > 0 ? FileMode.Append : FileMode.Create))
                {
                    var buffer = new byte[BufferSize];
                    var window = Stopwatch.StartNew();
                    var report = Stopwatch.StartNew();
                    long windowBytes = 0;
                    int read;
                    while ((read = input.Read(buffer, 0, ChunkSize())) > 0)
                    {
                        output.Write(buffer, 0, read);
                        Processed += read;
                        windowBytes += read;
                        // Throttling comes before the speed is measured, so the measured speed
                        // includes the sleeps.
                        Throttle(window, windowBytes);
                        if (window.Elapsed >= TimeSpan.FromSeconds(1))
                        {
                            // Kilobytes a second over the last window of at least one second.
                            Speed = windowBytes / 1024.0 / window.Elapsed.TotalSeconds;
                            window.Restart();
                            windowBytes = 0;
                        }
                        if (report.Elapsed >= ReportInterval)
                        {
                            Report(total);
                            report.Restart();
                        }
                    }
                }
                // An aborted read can end the loop just like the end of the stream; this keeps
                // that from counting as a finished download.
                token.ThrowIfCancellationRequested();
                Report(total);
            }
        }

        /// <summary>
        /// Reads about a tenth of a second's worth at a time under a speed limit.
        /// </summary>
        private int ChunkSize()
        {
            var limit = SpeedLimit;
            // The limit is in kilobytes a second. Example: 100 gives 10240 bytes, 5 gives the
            // 1024-byte floor, and 1000 is cut to the 65536-byte buffer.
            return limit > 0 ? Math.Max(1024, Math.Min(BufferSize, limit * 1024 / 10)) : BufferSize;
        }

        /// <summary>
        /// Sleeps until the bytes of this second fit the speed limit.
        /// </summary>
        private void Throttle(Stopwatch window, long windowBytes)
        {
            var limit = SpeedLimit;
            if (limit <= 0) return;
            // Example: at 100 KB/s, 51200 bytes are due after 0.5 seconds; if 0.2 seconds have
            // passed, the thread sleeps 0.3.
            var due = TimeSpan.FromSeconds(windowBytes / (limit * 1024.0));
            if (due > window.Elapsed) Thread.Sleep(due - window.Elapsed);
        }

        private void Report(long total)
        {
            // With no known size, progress stays as it was, but the event still fires.
            if (total > 0)
            {
                Progress = Processed * 100.0 / total;
                // Remaining kilobytes divided by kilobytes a second.
                EstimatedTime = Speed > 0 ? TimeSpan.FromSeconds((total - Processed) / 1024.0 / Speed) : TimeSpan.MaxValue;
            }
            OnProgressChanged();
        }

        private void MoveToOutput()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Info.OutputName));
            // File.Move fails when the target exists, so an earlier file of the same name is
            // replaced.
            if (File.Exists(Info.OutputName)) File.Delete(Info.OutputName);
            File.Move(TempPathes[0], Info.OutputName);
        }

        /// <summary>
        /// ffmpeg writes the output in the format its extension names; audio alone for MP3 and
        /// for an extraction. A branded video gets the program's mark in its corner. Progress
        /// follows the time ffmpeg reports.
        /// </summary>
        private void Convert(CancellationToken token)
        {
            Progress = 0;
            Directory.CreateDirectory(Path.GetDirectoryName(Info.OutputName));
            // Audio alone for an extraction or an MP3 output; the watermark is applied only to
            // video.
            var audioOnly = CurrentAction == TaskAction.Extract || Info.OutputType.ToConversionType() == ConversionType.MP3;
            // ffmpeg's overlay places the mark 10 pixels in from the right and bottom edges.
            var mark = !audioOnly && _addBranding && _watermarkService.IsEnabled
                ? $" -i \"{_watermarkService.GetWatermarkFile()}\" -filter_complex overlay=W-w-10:H-h-10"
                : string.Empty;
            // -y lets ffmpeg overwrite an existing output; -vn drops the video stream.
            var startInfo = new ProcessStartInfo("ffmpeg",
                $"-y -i \"{TempPathes[0]}\"{mark}{(audioOnly ? " -vn" : string.Empty)} \"{Info.OutputName}\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true
            };

            using (var process = Process.Start(startInfo))
            using (token.Register(() => { try { process.Kill(); } catch (InvalidOperationException) { } }))
            {
                string line;
                // Reading stderr to its end before WaitForExit keeps the redirected pipe from
                // filling and stalling ffmpeg.
                while ((line = process.StandardError.ReadLine()) != null)
                {
                    var time = FfmpegTime.Match(line);
                    if (time.Success && Info.Duration > TimeSpan.Zero)
                    {
                        var done = new TimeSpan(0, int.Parse(time.Groups[1].Value), int.Parse(time.Groups[2].Value), 0)
                                   + TimeSpan.FromSeconds(double.Parse(time.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture));
                        // Example: time=00:01:30.50 against a 3-minute duration gives 50.28 per
                        // cent; with no known duration, progress stays at 0.
                        Progress = Math.Min(100, done.TotalSeconds * 100 / Info.Duration.TotalSeconds);
                        OnProgressChanged();
                    }
                }
                process.WaitForExit();
                // A kill on cancellation ends ffmpeg with a failing exit code, so cancellation is
                // checked before the code.
                token.ThrowIfCancellationRequested();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("ffmpeg exited with " + process.ExitCode);
                }
            }
            // The temporary file is removed only after a successful conversion.
            DeleteTempFiles();
        }

        private void DeleteTempFiles()
        {
            foreach (var path in TempPathes)
            {
                if (File.Exists(path)) File.Delete(path);
            }
        }
    }
}
