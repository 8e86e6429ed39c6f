/*
 * Tests the single video's quality picker in three cases: falling back from an unpaid conversion
 * offer to the plain download, holding a long video until a duration offer completes, and refusing
 * a download when the output disk lacks space. Wizards stands in for the premium offer wizard. It
 * records which source asked and lets the test fire Completed by hand. Picker records no-space
 * refusals in a list. PlainDownload serves a page and its video from the test server, parses the
 * page, and points a picker at the test folder, collecting every result the picker closes with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using FMDownloaderSDK;
using FmHtmlParser;
using Monetization.Wizards.Downloader;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Settings;
using VideoDownloader.ViewModels;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// The single video's picker: its choices, and the checks before its download.
    /// </summary>
    public class PickerTests : EngineTests
    {
        /// <summary>
        /// One object acts as both factory and wizard. CreateInstance records the source and clears
        /// earlier Completed handlers, so each Complete reaches only the handlers added after the
        /// latest offer was made.
        /// </summary>
        private class Wizards : IPremiumPackSellingWizardFactory, IPremiumPackSellingWizard
        {
            public FvdPremiumPackPurchaseFormSource? Source;
            public event Action Completed;
            public IPremiumPackSellingWizard CreateInstance(FvdPremiumPackPurchaseFormSource source)
            {
                Source = source;
                Completed = null;
                return this;
            }
            public void Start() { }
            public void StartWithBarrier() { }
            public void Complete() => Completed();
        }

        /// <summary>
        /// The picker with the no-space dialog noted instead of shown: WPF doesn't run here.
        /// </summary>
        private class Picker : QualitySelectViewModel
        {
            /// <summary>
            /// Holds each no-space result the picker would have shown, in order.
            /// </summary>
            public readonly List<FreeSpaceCheckingResult> Refusals = new List<FreeSpaceCheckingResult>();
            public Picker(SingleVideoInfo info, IUserSettings settings, VideoDownloader.Monetization.IVideoDurationConstraint constraint, Wizards wizards)
                : base(info, null, settings, null, new Feature(), constraint, wizards) { }
            protected override void ShowNoFreeSpace(FreeSpaceCheckingResult checkingResult) => Refusals.Add(checkingResult);
        }

        /// <summary>
        /// The picker of a served video of one quality as the page parser reads it, set to the plain
        /// download into the test's folder.
        /// </summary>
        private Picker PlainDownload(string title, int duration, int size, Wizards wizards, Disk disk, List<AbstractSelectionResult> results)
        {
            // The og:video:duration meta gives the parsed video the duration the constraint
            // checks: 240 for Long and 1 for Clip in the tests below.
            _server.Page(title + ".html", $"<html><head><title>{title}</title><meta property=\"og:video:duration\" content=\"{duration}\"></head>"
                + $"<body><video src=\"{title}.mp4\"></video></body></html>");
            _server.Add(title + ".mp4", "video/mp4", Bytes(size));
            // For a page with one video tag the parser must return a single video; IsType fails
            // the setup otherwise.
            var info = Assert.IsType<SingleVideoInfo>(new HtmlParser().Parse(_server.Url(title + ".html")));
            // FolderInfoService is the disk double that answers the picker's free-space checks.
            var picker = new Picker(info, _settings, DurationConstraint(), wizards) { FolderInfoService = disk };
            // No folder while choosing: the size estimate checks for a Windows path first.
            picker.OutputFile.Directory = null;
            picker.OnlyDownloadOption = true;
            // The real folder is set only now, after the plain download has been chosen.
            picker.OutputFile.Directory = _folder;
            // Every result the picker closes with lands in results, so an empty list means no
            // download went ahead.
            picker.Closed += results.Add;
            return picker;
        }

        [Fact]
        public void ConversionOfferEndedUnpaid_ThePickerGoesBackToThePlainDownload_WhichWorks()
        {
            var body = Bytes(4096);
            _server.Page("clip.html", "<html><head><title>Clip</title></head><body><video src=\"clip_360p.mp4\"></video></body></html>");
            _server.Add("clip_360p.mp4", "video/mp4", body);
            // Offers counts the conversion offers that are made instead of showing them.
            var offers = new MainViewModelTests.Offers();
            var parsing = Parsing(_server.Url("clip.html"), offers, new Feature(true));
            var offered = new ManualResetEventSlim();
            // This fires once parsing has made the picker. The wait below gives up after 30
            // seconds.
            parsing.QualitySelectionRequested += (sender, e) => offered.Set();
            OnUi(() => _manager.Add(parsing));
            Assert.True(offered.Wait(TimeSpan.FromSeconds(30)));
            var picker = Assert.IsType<QualitySelectViewModel>(parsing.SelectViewModel);

            // No folder while choosing: the size estimate checks for a Windows path first.
            picker.OutputFile.Directory = null;
            // None, then the convert option, then MP3: choosing the paid format raises one
            // conversion offer. Because that offer ends unpaid, the picker falls back to None and
            // to plain download, as the assertion checks.
            picker.SelectedConversionType = ConversionType.None;
            picker.ConvertOption = true;
            picker.SelectedConversionType = ConversionType.MP3;
            Assert.Equal((1, ConversionType.None, TaskAction.OnlyDownload), (offers.ConversionOffers, picker.SelectedConversionType, picker.SelectedAction));

            picker.OutputFile.Directory = _folder;
            // A disk that reports 1e12 free, so the space check passes.
            picker.FolderInfoService = new Disk(1e12);
            OnUi(() => picker.DownloadCommand.Execute(null));
            // After the download starts, a single TaskViewModel holds it in the list.
            var row = Assert.IsType<TaskViewModel>(Assert.Single(_manager.Tasks));
            WaitFor(() => row.IsFinished || row.IsFailed);
            // The file name comes from the page's title, Clip, not from the served clip_360p name.
            Assert.Equal(body, File.ReadAllBytes(Path.Combine(_folder, "Clip.mp4")));
        }

        [Fact]
        public void LongVideo_HeldUntilTheDurationOfferCompletes_RefusedWithoutFreeSpace()
        {
            var wizards = new Wizards();
            var results = new List<AbstractSelectionResult>();
            // A 240 duration with a 0-byte video on a disk with 0 free: the duration offer comes
            // first, and the space check comes only after it.
            var picker = PlainDownload("Long", 240, 0, wizards, new Disk(0), results);

            // The first press only opens the duration offer. The source is recorded, and no space
            // check has run yet.
            picker.DownloadCommand.Execute(null);
            Assert.Equal((FvdPremiumPackPurchaseFormSource.VideoDurationConstraint, 0), (wizards.Source.Value, picker.Refusals.Count));
            // Completing the offer lets the download go on to the space check. The empty disk
            // refuses it, so the picker does not close.
            wizards.Complete();
            Assert.Equal(FreeSpaceCheckingResult.NoFreeSpaceOnOutputPath, Assert.Single(picker.Refusals));
            Assert.Empty(results);

            // With room on the disk, the second press again waits on a new offer. Only its
            // Complete closes the picker, with an output path built from the folder and the title.
            picker.FolderInfoService = new Disk(1e12);
            picker.DownloadCommand.Execute(null);
            Assert.Empty(results);
            wizards.Complete();
            Assert.Equal(Path.Combine(_folder, "Long.mp4"), Assert.IsType<VideoSelectionResult>(Assert.Single(results)).OutputPath);
        }

        [Fact]
        public void PlainDownload_RefusedByAnOutputDiskWithoutTheSpace_AnEmptyFolderIsNotOffered()
        {
            var results = new List<AbstractSelectionResult>();
            // A 30 KiB video against 1024 bytes free. The duration of 1 raises no duration offer,
            // so the press goes straight to the space check.
            var picker = PlainDownload("Clip", 1, 30 * 1024, new Wizards(), new Disk(1024, holdsTemp: false), results);
            // The link's Size reads 30 for a body of 30 * 1024 bytes.
            Assert.Equal(30, picker.QualityLinks.SelectedLink.Size);

            picker.DownloadCommand.Execute(null);
            Assert.Equal(FreeSpaceCheckingResult.NoFreeSpaceOnOutputPath, Assert.Single(picker.Refusals));
            Assert.Empty(results);

            // An empty folder string disables the command, so no space check is offered for it.
            picker.OutputFile.Directory = "";
            Assert.False(picker.DownloadCommand.CanExecute(null));
        }
    }
}
