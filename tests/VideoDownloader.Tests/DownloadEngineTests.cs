/*
 * End-to-end tests of the download engine through EngineTests' local server, manager and UI
 * thread. A page address is parsed and its 720p link downloaded, and failures surface as error
 * text. A playlist downloads only its chosen entries, and the queue's limits, order, pausing and
 * speed caps are checked against the served bytes. The conversion tests run ffmpeg to make real
 * media, so they need it on the path. Changes to the manager go through OnUi and waits through
 * WaitFor, because the engine works on its own threads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Analytics;
using Analytics.Google;
using Common;
using Common.Features;
using DownloaderCommon;
using FmHtmlParser;
using FMDownloaderSDK;
using RalsaBex.Models;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Services;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Services;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;
using VideoDownloader.ViewModels;
using Xunit;

namespace VideoDownloader.Tests
{
    public class DownloadEngineTests : EngineTests
    {
        [Fact]
        public void Address_ParsedAndQualityChosen_TheQueueDownloadsTheServedBytes()
        {
            // 150 KiB at a speed cap of 100 keeps the download running long enough to raise
            // several progress events, which the progress count checked below needs.
            var body = Bytes(150 * 1024);
            // The page offers two sizes, 360p in the video tag and 720p in a plain link. Its
            // title, Clip, becomes the row title and the saved file name.
            _server.Page("clip.html", "<html><head><title>Clip</title><meta property=\"og:video:duration\" content=\"3\"></head>" +
                                      "<body><video src=\"clip_360p.mp4\"></video><a href=\"clip_720p.mp4\">HD</a></body></html>");
            _server.Add("clip_720p.mp4", "video/mp4", body);
            // The 360p file is only 1 KiB, so downloading the wrong quality would fail the byte
            // comparison at the end.
            _server.Add("clip_360p.mp4", "video/mp4", Bytes(1024));
            var parsing = Parsing(_server.Url("clip.html"));
            // The selection event can be raised off the test thread; the event object lets the
            // test block until it fires, for up to 30 seconds.
            var offered = new ManualResetEventSlim();
            parsing.QualitySelectionRequested += (sender, e) => offered.Set();
            _manager.MaxSpeed = 100;

            OnUi(() => _manager.Add(parsing));
            Assert.True(offered.Wait(TimeSpan.FromSeconds(30)));
            var picker = Assert.IsType<QualitySelectViewModel>(parsing.SelectViewModel);
            // Links are expected in descending height, so index 0 is the 720p one.
            Assert.Equal(new[] { 720, 360 }, picker.QualityLinks.Links.Select(link => link.VideoSize.Height));
            picker.QualityLinks.SelectedLink = picker.QualityLinks.Links[0];
            picker.OnlyDownloadOption = true;
            picker.OutputFile.Directory = _folder;
            // A disk reporting 1e12 free bytes lets the free-space check pass whatever the
            // estimate.
            picker.FolderInfoService = new Disk(1e12);
            var progress = 0;
            OnUi(() =>
            {
                picker.DownloadCommand.Execute(null);
                // The handler is attached in the same UI-thread call that creates the task.
                // Interlocked is used because progress is counted on whatever thread raises it.
                _manager.Tasks.Single().Task.ProgressChanged += (sender, e) => Interlocked.Increment(ref progress);
            });

            var row = Assert.IsType<TaskViewModel>(Assert.Single(_manager.Tasks));
            // The title comes from the page's title element, and the task's limit comes from the
            // manager's MaxSpeed.
            Assert.Equal(("Clip", 100), (row.Title, row.Task.SpeedLimit));
            WaitFor(() => row.IsFinished);
            Assert.Equal(body, File.ReadAllBytes(Path.Combine(_folder, "Clip.mp4")));
            Assert.True(progress > 1);
            Assert.Equal(100, row.Progress);
            // The finished download also posts a video_downloaded analytics hit, which shows up in
            // the base class's catching handler.
            WaitFor(() => _analyticsHandler.Forms.Any(form => form.Contains("ea=video_downloaded")));
        }

        [Fact]
        public void NotAnAddress_PageWithoutMedia_MissingMedia_EndInErrorWithTheEnumsText()
        {
            _server.Page("empty.html", "<html><head><title>Nothing here</title></head><body>Text</body></html>");
            var notAnAddress = Parsing("not a web address");
            var noMedia = Parsing(_server.Url("empty.html"));
            // A null body means the file is never added to the server, so the request for it
            // fails.
            var missing = Video("missing.mp4", null);

            OnUi(() =>
            {
                _manager.Add(notAnAddress);
                _manager.Add(noMedia);
                _manager.Add(missing);
            });
            WaitFor(() => notAnAddress.IsFailed && noMedia.IsFailed && missing.IsFailed);
            // Each failure kind is expected to show its own description text: a string that is not
            // an address, a page with no media, and a file the server lacks.
            Assert.Equal(("Video not found", "Detect problem", "Connection problem"), (notAnAddress.Error.ToString(), noMedia.Error.ToString(), missing.Error.ToString()));
            // A page with no media never gets a quality picker.
            Assert.Null(noMedia.SelectViewModel);
            Assert.Empty(Directory.GetFiles(_folder));
        }

        [Fact]
        public void Playlist_TwoVideosListed_OneUnchecked_OnlyTheOtherIsDownloaded()
        {
            _server.Page("list.html", "<html><title>List</title><a href=\"one.html\">One</a> <a href=\"two.html\">Two</a></html>");
            _server.Page("one.html", "<html><title>One</title><video src=\"one.mp4\"></video></html>");
            _server.Page("two.html", "<html><title>Two</title><video src=\"two.mp4\"></video></html>");
            _server.Add("one.mp4", "video/mp4", Bytes(2000));
            var two = Bytes(3000);
            _server.Add("two.mp4", "video/mp4", two);

            // The list page is parsed straight through HtmlParser, which yields one entry per
            // linked page, titled from that page.
            var list = Assert.IsType<ListVideoInfo>(new HtmlParser().Parse(_server.Url("list.html")));
            Assert.Equal(new[] { "One", "Two" }, list.m_videoInfo.Select(video => video.m_title));
            // What the playlist picker's result holds with the first video unchecked.
            var chosen = new ListVideoInfo { m_url = list.m_url, m_title = list.m_title };
            chosen.m_videoInfo.Add(list.m_videoInfo[1]);
            // Downloads go to a List subfolder of the test folder, at HD quality, download only.
            var result = new PlaylistSelectionResult(list, chosen, Path.Combine(_folder, "List"), OutputType.FromPlaylistQuality(PlaylistQuality.HD),
                TaskAction.OnlyDownload, false, PlaylistQuality.HD, PersistentParameters.NotPersistent);
            // Visit picks the task kind for the info it is given; for this result it yields a
            // PlaylistTask.
            var visitor = new TaskCreatorVisitor(new PlaylistTaskInfo(result, false), result, new Feature(), WatermarkService.Disabled,
                _applicationSettings, _analytics, _manager);
            result.AbstractVideoInfo.Visit(visitor);
            var playlist = Assert.IsType<PlaylistTask>(visitor.Task);

            playlist.Continue(0);
            WaitFor(() => playlist.State == State.Finished);
            // Only the checked entry is written; the unchecked one leaves no file.
            Assert.Equal(new[] { "Two.mp4" }, Directory.GetFiles(Path.Combine(_folder, "List")).Select(Path.GetFileName));
            Assert.Equal(two, File.ReadAllBytes(Path.Combine(_folder, "List", "Two.mp4")));
            // Ending the playlist posts a stop_playlist hit.
            WaitFor(() => _analyticsHandler.Forms.Any(form => form.Contains("ea=stop_playlist")));
        }

        [Fact]
        public void Queue_MaxDownloadsOne_TheSecondWaitsUntilTheFirstEnds()
        {
            // 100 KiB at a cap of 200 keeps the first row working while the test checks the queue,
            // and MaxDownloads 1 holds the second back.
            var first = Video("first.mp4", Bytes(100 * 1024));
            var second = Video("second.mp4", Bytes(10 * 1024));
            OnUi(() =>
            {
                _manager.MaxDownloads = 1;
                _manager.MaxSpeed = 200;
                _manager.Add(first);
                _manager.Add(second);
            });

            // State is checked right after Add returns, with no wait: Add alone starts the first
            // row and parks the second.
            Assert.Equal((State.Working, State.Waiting), (first.State, second.State));
            Assert.Equal(new ITaskViewModel[] { first, second }, _manager.Tasks);
            WaitFor(() => first.IsFinished);
            // The finished row above still counts: the position is the index Add takes.
            Assert.Equal(1, OnUi(() => _manager.GetQueuePosition(second)));
            WaitFor(() => second.IsFinished);
            Assert.True(File.Exists(Path.Combine(_folder, "second.mp4")));
        }

        [Fact]
        public void Queue_PauseThenResume_GoesOnFromWhereItStopped()
        {
            // 120 KiB at a cap of 200 leaves time to pause part-way through.
            var body = Bytes(120 * 1024);
            var row = Video("long.mp4", body);
            OnUi(() =>
            {
                _manager.MaxSpeed = 200;
                _manager.Add(row);
            });
            // Waiting for some processed bytes makes sure the pause lands mid-transfer rather than
            // before the first request.
            WaitFor(() => row.Task.Processed > 0);

            OnUi(() => row.Pause());
            WaitFor(() => row.IsPaused);
            var stoppedAt = row.Task.Processed;
            // If the counter still moves after 300 ms, the pause did not stop the transfer.
            Thread.Sleep(300);
            Assert.Equal(stoppedAt, row.Task.Processed);
            Assert.True(stoppedAt < body.Length);

            OnUi(() => row.Resume());
            WaitFor(() => row.IsFinished);
            Assert.Equal(body, File.ReadAllBytes(Path.Combine(_folder, "long.mp4")));
            // Exactly one request carried a Range header: the resume, asking from the paused byte
            // count onward. For example, stopping at 40960 bytes gives bytes=40960-.
            Assert.Equal("bytes=" + stoppedAt + "-", Assert.Single(_server.Ranges));
        }

        [Fact]
        public void Queue_MoveRemoveAndSpeedLimit_ReachTheRowsAndTheirTasks()
        {
            // A 200 KiB row capped at 50 stays working through every queue change below, with b
            // and c waiting behind it.
            var working = Video("a.mp4", Bytes(200 * 1024));
            var b = Video("b.mp4", Bytes(1024));
            var c = Video("c.mp4", Bytes(1024));
            OnUi(() =>
            {
                _manager.MaxDownloads = 1;
                _manager.MaxSpeed = 50;
                _manager.Add(working);
                _manager.Add(b);
                _manager.Add(c);
            });
            Assert.Equal(50, working.Task.SpeedLimit);

            // Moving the second row down swaps it with the third.
            OnUi(() => _manager.MoveDown(b));
            Assert.Equal(new ITaskViewModel[] { working, c, b }, _manager.Tasks);
            // The first row has nothing above it to swap with.
            Assert.False(_manager.MoveUpCanExecute(working));

            OnUi(() => _manager.Remove(c));
            Assert.Equal(new ITaskViewModel[] { working, b }, _manager.Tasks);

            // A new MaxSpeed reaches every row's task, the waiting one included.
            OnUi(() => _manager.MaxSpeed = 700);
            Assert.Equal((700, 700), (working.Task.SpeedLimit, b.Task.SpeedLimit));
            // A MaxSpeed of 0 reaches the tasks as -1. Lifting the cap lets the large row finish
            // so the waiting one can start.
            OnUi(() => _manager.MaxSpeed = 0);
            Assert.Equal(-1, working.Task.SpeedLimit);
            WaitFor(() => b.IsFinished);
            // The removed row never ran, so its file was never written.
            Assert.False(File.Exists(Path.Combine(_folder, "c.mp4")));
        }

        [Fact]
        public void SpeedLimitList_StartingUnlimited_OffersTheFixedLimits()
        {
            var list = new DynamicSpeedLimitList(DynamicSpeedLimitList.SpeedUnlimitedString);

            var limits = Enumerable.Range(1, 10).Reverse().Select(i => (i * 100).ToString());
            // The expected list is the unlimited text, an empty entry, then 1000 down to 100 in
            // steps of 100. Range gives 1 to 10, reversed to 10 down to 1, and each is multiplied
            // by 100.
            Assert.Equal(new[] { DynamicSpeedLimitList.SpeedUnlimitedString, "" }.Concat(limits), list.GetList());
        }

        /// <summary>
        /// Runs ffmpeg with a lavfi test source to write a fresh file into the test folder,
        /// overwriting with -y, and returns its path. Standard error is read to the end before
        /// waiting, so a full redirected pipe cannot stall the process.
        /// </summary>
        private string Generated(string name, string source)
        {
            var path = Path.Combine(_folder, name);
            using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-y -f lavfi -i {source} \"{path}\"") { UseShellExecute = false, RedirectStandardError = true }))
            {
                ffmpeg.StandardError.ReadToEnd();
                ffmpeg.WaitForExit();
            }
            return path;
        }

        [Fact]
        public void Convert_ToMp3_FfmpegWritesAnMp3File()
        {
            var wav = Generated("tone.wav", "sine=frequency=440:duration=1");
            // The generated bytes are served and converted to MP3. Video names the output after
            // the input without its extension, so tone.wav becomes tone.mp3.
            var row = Video("tone.wav", File.ReadAllBytes(wav), TaskAction.Convert, OutputType.FromConversionType(ConversionType.MP3));
            var actions = new System.Collections.Generic.List<TaskAction>();
            // Records each action change; the row is expected to report exactly one, to Convert.
            row.Task.ActionChanged += (sender, e) => actions.Add(e.Action);

            OnUi(() => _manager.Add(row));
            WaitFor(() => row.IsFinished || row.IsFailed);

            Assert.Equal(State.Finished, row.State);
            Assert.Equal(TaskAction.Convert, Assert.Single(actions));
            // An MP3 written with a tag starts with the ASCII bytes ID3, which is what this
            // checks.
            Assert.Equal("ID3", Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(_folder, "tone.mp3")), 0, 3));
        }

        [Fact]
        public void Convert_Branded_TheMarkGoesOnTheVideo_WithoutAValidLicence()
        {
            // A one-second 320x240 test pattern at 10 frames per second.
            var clip = Generated("clip.mp4", "testsrc=duration=1:size=320x240:rate=10");
            var watermark = WatermarkService.Enabled.WithWatermarkFactory(new DefaultWatermarkFactory()).Please();
            var plain = Video("clip.mp4", File.ReadAllBytes(clip), TaskAction.Convert, OutputType.FromConversionType(ConversionType.AVI));
            _server.Add("branded.mp4", "video/mp4", File.ReadAllBytes(clip));
            // Only this row gets an applicable branding feature and the enabled watermark service.
            // The plain row keeps the defaults: a non-applicable feature and
            // WatermarkService.Disabled.
            var branded = Video("branded.mp4", File.ReadAllBytes(clip), TaskAction.Convert, OutputType.FromConversionType(ConversionType.AVI),
                new Feature(true), watermark);

            OnUi(() =>
            {
                _manager.Add(plain);
                _manager.Add(branded);
            });
            WaitFor(() => (plain.IsFinished || plain.IsFailed) && (branded.IsFinished || branded.IsFailed));

            Assert.Equal((State.Finished, State.Finished), (plain.State, branded.State));
            // Both come from the same clip and the same AVI conversion, so any byte difference is
            // the mark.
            Assert.NotEqual(File.ReadAllBytes(Path.Combine(_folder, "clip.avi")), File.ReadAllBytes(Path.Combine(_folder, "branded.avi")));
        }

        [Fact]
        public void FreeSpace_RefusedWhenTheEstimateIsLarger_PassedOtherwise_DisksComparedInAnyCase()
        {
            // The link's size estimate is 10 MiB, and Check runs the checker for a plain download
            // with a disk that reports the given free bytes. So 5 MiB free is refused and 50 MiB
            // passes.
            var link = new Link(new QualityInfo { m_url = "http://127.0.0.1/v.mp4", m_size = 10 * 1024 * 1024 }, TimeSpan.FromMinutes(1));
            FreeSpaceCheckingResult Check(double freeBytes) =>
                new FreeSpaceChecker(TaskAction.Download, @"C:\Videos", ConversionType.None, new[] { link }) { InfoService = new Disk(freeBytes) }.Check();

            Assert.Equal(FreeSpaceCheckingResult.NoFreeSpaceOnOutputPath, Check(5 * 1024 * 1024));
            Assert.Equal(FreeSpaceCheckingResult.EnoughFreeSpace, Check(50 * 1024 * 1024));
            // The real service is expected to place the temp folder on the system disk even when
            // its path is given in upper case.
            Assert.True(new FolderInfoService().TempFolderIsOnSameSystemDisk(Path.GetTempPath().ToUpperInvariant()));
        }
    }
}
