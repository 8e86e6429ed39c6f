/*
 * Tests the download list's rows through the members the main window binds: commands are looked up
 * by property name, and change notices are collected from PropertyChanged. Parsing rows must get
 * their picker on the UI thread, while a stopped or unmade row gets none. A single video row is
 * paused, resumed, retried, played and removed. A playlist row is built from a picker's playlist
 * result, with one video failing until a retry. Rows are added and commands run on the UI thread
 * through OnUi, while the waits run on the test thread.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Windows.Input;
using FMDownloaderSDK;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Services;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Services;
using VideoDownloader.ViewModels;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// The download list's rows as the main window's templates bind them: by name, the way a
    /// binding finds a member.
    /// </summary>
    public class RowTests : EngineTests
    {
        /// <summary>
        /// Finds the command the way a binding does, by public property name, so a renamed property
        /// fails here as it would in the window.
        /// </summary>
        private static ICommand Bound(object row, string command) => (ICommand)row.GetType().GetProperty(command).GetValue(row);

        private static ConcurrentQueue<string> Notices(System.ComponentModel.INotifyPropertyChanged row)
        {
            // A concurrent queue, because notices may arrive from other threads while the test
            // thread reads them.
            var notices = new ConcurrentQueue<string>();
            row.PropertyChanged += (sender, e) => notices.Enqueue(e.PropertyName);
            return notices;
        }

        [Fact]
        public void Parse_ThePickerComesOnTheUiThreadWithItsNotice_StoppedOrUnmadeItDoesNot()
        {
            _server.Page("clip.html", "<html><title>Clip</title><video src=\"clip.mp4\"></video></html>");
            var stopped = Parsing(_server.Url("clip.html"));
            var offered = Parsing(_server.Url("clip.html"));
            var pickerOnUi = false;
            // This is set only when the SelectViewModel notice is raised on the UI thread. The |=
            // keeps it true once seen.
            offered.PropertyChanged += (sender, e) => pickerOnUi |= e.PropertyName == "SelectViewModel" && UiThread.Dispatcher.CheckAccess();
            var feature = new Feature();
            // A row made with nulls for most of its services. It fails during detection with the
            // Detect problem error.
            var unmade = OnUi(() => new ParsingViewModel(_server.Url("clip.html"), _manager, null, null, _options, feature, feature, null, null,
                null, null, WatermarkService.Disabled, _applicationSettings, _analytics));

            OnUi(() =>
            {
                _manager.Add(stopped);
                // The row is stopped right after it is added, before parsing can offer it a
                // picker.
                Bound(stopped, "StopCommand").Execute(null);
                _manager.Add(offered);
                _manager.Add(unmade);
            });

            WaitFor(() => pickerOnUi && unmade.IsFailed);
            // An empty UI call waits for the work already queued on the UI thread to run before
            // the asserts.
            OnUi(() => { });
            Assert.IsType<QualitySelectViewModel>(offered.SelectViewModel);
            Assert.Null(stopped.SelectViewModel);
            Assert.Equal(("Detect problem", null), (unmade.Error.ToString(), unmade.SelectViewModel));
        }

        [Fact]
        public void Video_TheRowsNoticesAndButtons_PauseResumeRetryPlayAndClose()
        {
            Main(_manager);
            var row = Video("long.mp4", Bytes(120 * 1024));
            // The null body means nothing is served for late.mp4 yet, so this download fails until
            // the file is added below.
            var failed = Video("late.mp4", null);
            var notices = Notices(row);
            var failedNotices = Notices(failed);
            OnUi(() =>
            {
                // The speed is limited to 200 so that the 120 KiB download is still running when
                // it is paused.
                _manager.MaxSpeed = 200;
                _manager.Add(row);
                _manager.Add(failed);
            });

            WaitFor(() => row.Task.Processed > 0 && failed.IsFailed);
            OnUi(() => Bound(row, "PauseCommand").Execute(null));
            WaitFor(() => row.IsPaused);
            OnUi(() => Bound(row, "ResumeCommand").Execute(null));
            // The file is served only now, before the retry, so the retry succeeds.
            _server.Add("late.mp4", "video/mp4", Bytes(1024));
            OnUi(() => Bound(failed, "RetryCommand").Execute(null));
            WaitFor(() => row.IsFinished && failed.IsFinished);

            // Every notice the row raised must be one of these five names.
            Assert.Subset(notices.ToHashSet(), new[] { "IsWorking", "IsPaused", "IsFinished", "PlayFileCommand", "OpenFolderCommand" }.ToHashSet());
            Assert.Contains("IsFailed", failedNotices);
            Assert.True(Bound(row, "PlayFileCommand").CanExecute(null));
            // Once the output file is deleted, opening its folder is no longer offered.
            File.Delete(Path.Combine(_folder, "long.mp4"));
            Assert.False(Bound(row, "OpenFolderCommand").CanExecute(null));
            // RemoveCommand takes the row as its parameter. Only the retried row remains
            // afterwards.
            OnUi(() => row.RemoveCommand.Execute(row));
            Assert.Equal(new ITaskViewModel[] { failed }, _manager.Tasks);
        }

        [Fact]
        public void Playlist_TheRowAndItsVideos_FinishedWithAFailedVideo_RetryEndsIt_CloseTakesItOut()
        {
            Main(_manager);
            // The playlist is built by hand with two videos, each with one 640x360 link. Only
            // one.mp4 is served, so video two fails.
            var info = new ListVideoInfo { m_url = _server.Url("list.html"), m_title = "List" };
            foreach (var name in new[] { "one", "two" })
            {
                var video = new SingleVideoInfo { m_url = _server.Url(name + ".html"), m_title = name, m_duration = 1 };
                video.VideoLink.Add(new QualityInfo { m_url = _server.Url(name + ".mp4"), m_qualityID = 1, m_video = new VideoFrame { Width = 640, Height = 360 } });
                info.m_videoInfo.Add(video);
            }
            _server.Add("one.mp4", "video/mp4", Bytes(1024));
            var result = new PlaylistSelectionResult(info, info, Path.Combine(_folder, "List"), OutputType.FromPlaylistQuality(PlaylistQuality.HD),
                TaskAction.OnlyDownload, false, PlaylistQuality.HD, PersistentParameters.NotPersistent);
            // The address's row closes its picker with the playlist's result, and the playlist's row takes its place.
            _server.Page("list.html", "<html><title>List</title><video src=\"one.mp4\"></video></html>");
            var parsing = Parsing(info.m_url);
            OnUi(() => _manager.Add(parsing));
            // The test waits for the picker, whose close then carries the hand-built playlist
            // result in place of the parsed page.
            WaitFor(() => parsing.SelectViewModel != null);
            OnUi(() => parsing.SelectViewModel.RequestClose.Execute(result));
            var row = (ElementViewModel)Assert.Single(_manager.Tasks);
            // Items is read by reflection, and its last entry is video two.
            var two = ((System.Collections.Generic.IEnumerable<PlaylistItemViewModel>)row.GetType().GetProperty("Items").GetValue(row)).Last();
            // Finished, with a failed video that the row's retry button shows for.
            WaitFor(() => row.IsFinished && two.IsFailed && (bool)row.GetType().GetProperty("IsAnyTracksWithError").GetValue(row));

            var notices = Notices(row);
            var twoNotices = Notices(two);
            _server.Add("two.mp4", "video/mp4", Bytes(2048));
            OnUi(() => Bound(row, "RetryCommand").Execute(null));
            WaitFor(() => two.IsFinished && row.IsFinished);
            // Every notice raised by the row, and by video two below, must be among the names
            // listed.
            Assert.Subset(notices.ToHashSet(), new[] { "IsWorking", "IsFinished" }.ToHashSet());
            Assert.Subset(twoNotices.ToHashSet(), new[] { "IsFinished", "PlayCommand", "OpenFolderCommand" }.ToHashSet());
            Assert.True(two.PlayCommand.CanExecute(null));

            // Removing the playlist row leaves the list empty.
            OnUi(() => row.RemoveCommand.Execute(row));
            Assert.Empty(_manager.Tasks);
        }
    }
}
