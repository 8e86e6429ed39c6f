/*
 * Tests that the download list survives a close and a restart, that a finished download lands in
 * the history file, and that a playlist's folder is remembered. Close saves through a main view
 * model built over the shared manager and then stops its tasks. Restart builds a fresh manager on
 * the same settings and options and reloads the saved list. A test that checks what comes back
 * must call Close before Restart.
 */
using System.IO;
using System.Linq;
using VideoDownloader.Model.History;
using VideoDownloader.Model.Services;
using VideoDownloader.Services;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;
using VideoDownloader.ViewModels;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// Unfinished downloads across a restart, the download history and the playlists' folders.
    /// </summary>
    public class PersistenceTests : EngineTests
    {
        /// <summary>
        /// The program closing: the unfinished downloads are saved, then stopped.
        /// </summary>
        private void Close()
        {
            // The view model is built over the current manager, so its Close writes that manager's
            // rows to the persistent list.
            var main = Main(_manager);
            OnUi(() =>
            {
                // Close gets an empty callback because only its saving matters here. Both steps
                // run in one UI-thread call, with saving first.
                main.Close(() => { });
                _manager.RemoveActiveTasksAndFiles();
            });
        }

        private DownloadManager Restart()
        {
            // The restored manager is built on the UI thread with the same settings and options,
            // so it reads the list file that the closed one wrote.
            var manager = OnUi(() => new DownloadManager(_settings, _options) { MaxSpeed = 0 });
            // The dispatcher is set before the load below, so the manager already has its UI
            // dispatcher when the restored rows arrive.
            manager.InitializeDispatcher(UiThread.Dispatcher);
            var main = Main(manager);
            OnUi(() => main.LoadPersistentTasks());
            return manager;
        }

        [Fact]
        public void TwoUnfinishedDownloads_OnePaused_ComeBackInOrder_ThePausedStaysPaused_TheOtherEnds()
        {
            // With two 150 KiB bodies and a MaxSpeed of 100, both downloads run long enough to be
            // caught partway through and paused.
            var paused = Video("paused.mp4", Bytes(150 * 1024));
            var body = Bytes(150 * 1024);
            var going = Video("going.mp4", body);
            OnUi(() =>
            {
                _manager.MaxSpeed = 100;
                _manager.Add(paused);
                _manager.Add(going);
            });
            // Both must have received some bytes, so both are unfinished, with partial progress,
            // when the program closes.
            WaitFor(() => paused.Task.Processed > 0 && going.Task.Processed > 0);
            OnUi(() => paused.Pause());
            WaitFor(() => paused.IsPaused);
            // The rows' order is captured before closing so it can be compared with what the
            // restart brings back.
            var order = _manager.Tasks.Select(row => (row.Title, row.URL)).ToList();

            Close();
            // After Close the running download is stopped and reads as paused. Waiting for that
            // keeps the restart from racing the stop.
            WaitFor(() => going.IsPaused);
            var restored = Restart();

            Assert.Equal(order, restored.Tasks.Select(row => (row.Title, row.URL)));
            var restoredPaused = restored.Tasks.Single(row => row.Title == "paused.mp4");
            // Only the download that was running at close resumes by itself. The paused one is
            // checked after the other has finished, which shows it stayed paused the whole time.
            WaitFor(() => restored.Tasks.Single(row => row.Title == "going.mp4").IsFinished);
            Assert.True(restoredPaused.IsPaused);
            Assert.Equal(body, File.ReadAllBytes(Path.Combine(_folder, "going.mp4")));
            OnUi(() => restored.RemoveAll());
        }

        [Fact]
        public void NothingUnfinished_NothingComesBack_ADamagedFileIsSkipped()
        {
            var done = Video("done.mp4", Bytes(1024));
            OnUi(() => _manager.Add(done));
            WaitFor(() => done.IsFinished);

            Close();
            // A finished download is not saved, so the restart brings back an empty list.
            Assert.Empty(Restart().Tasks);

            // Text that is not a saved list replaces the file. Loading it must give an empty list,
            // not throw.
            File.WriteAllText(_settings.MainPersistentListFilename, "damaged");
            Assert.Empty(Restart().Tasks);
        }

        [Fact]
        public void FinishedDownload_IsInTheHistory_AlsoAfterReading_RemoveTakesItOut()
        {
            var row = Video("kept.mp4", Bytes(1024));
            var output = Path.Combine(_folder, "kept.mp4");
            OnUi(() => _manager.Add(row));
            // The test waits on the history rather than on the row, because the history entry is
            // what it reads. The entry is matched by its full output path.
            WaitFor(() => History.Instance.Items.Any(item => item.OutputPath == output));

            // A second History over the same file reads what was written to disk, not the
            // in-memory instance.
            var read = new History(UserSettings.DefaultHistoryFilename).Items.Single(item => item.OutputPath == output);
            // The title is the file name, and the 1024-byte body is recorded with Size 1.0.
            Assert.Equal(("kept.mp4", row.URL, 1.0), (read.Title, read.Url, read.Size));

            // What HistoryItemViewModel's remove command does.
            History.Instance.Remove(History.Instance.Items.Single(item => item.OutputPath == output));
            Assert.DoesNotContain(History.Instance.Items, item => item.OutputPath == output);
            // Rereading the file shows that the removal was written to disk too.
            Assert.DoesNotContain(new History(UserSettings.DefaultHistoryFilename).Items, item => item.OutputPath == output);
        }

        [Fact]
        public void PlaylistFolder_IsOfferedAgainForTheSamePlaylist()
        {
            // A fresh GUID keeps this key apart from any entries that other runs left in the
            // shared dictionary file.
            var id = "list-" + System.Guid.NewGuid();
            new PlaylistXmlReader().AddPlaylistToPlaylistDictionary(id, _folder);
            // A second add for the same id replaces the folder rather than keeping the first one.
            new PlaylistXmlReader().AddPlaylistToPlaylistDictionary(id, Path.Combine(_folder, "again"));

            // Each call uses a new reader, so the value comes from what was stored, not from one
            // reader's memory.
            Assert.Equal(Path.Combine(_folder, "again"), new PlaylistXmlReader().GetPlaylistDictionary()[id]);
        }
    }
}
