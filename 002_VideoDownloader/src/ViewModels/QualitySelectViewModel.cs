using System;
using System.IO;
using System.Linq;
using Common.Features;
using FMDownloaderSDK;
using GAnalytics;
using Monetization.Wizards.Downloader;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Models;
using VideoDownloader.Monetization;
using VideoDownloader.Services;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// The picker of one video: its qualities, best first, the last one used chosen; the audio
    /// link when the audio alone is downloaded. Its download passes the video-duration constraint
    /// and the free-space check first, as the playlist picker's does.
    /// </summary>
    public class QualitySelectViewModel : BaseQualitySelectViewModel
    {
        private readonly SingleVideoInfo _videoInfo;
        private readonly TimeSpan _duration;
        private readonly IVideoDurationConstraint _videoDurationConstraint;
        private readonly IPremiumPackSellingWizardFactory _premiumPackSellingWizardFactory;

        public QualitySelectViewModel(SingleVideoInfo videoInfo, IMainModel mainModel, IUserSettings settings,
            AnalyticsCollectorBase conversionFormatAnalyticsCollector, IBusinessFeature premiumConvertionFeature,
            IVideoDurationConstraint videoDurationConstraint, IPremiumPackSellingWizardFactory premiumPackSellingWizardFactory)
            : base(mainModel, settings, conversionFormatAnalyticsCollector, premiumConvertionFeature)
        {
            _videoInfo = videoInfo;
            _videoDurationConstraint = videoDurationConstraint;
            _premiumPackSellingWizardFactory = premiumPackSellingWizardFactory;
            _duration = TimeSpan.FromSeconds(videoInfo.m_duration);
            Title = videoInfo.m_title ?? string.Empty;
            QualityLinks = new QualityLinksWithScrollViewModel(videoInfo.VideoLink.Select(quality => new Link(quality, _duration)).ToList(), settings);
            IsAudioLinkAvailable = videoInfo.AudioLink != null;
            SetOutputName(Title);
            SetLastActionAndConversion();
            if (SelectedAction == TaskAction.DownloadAudio && !IsAudioLinkAvailable)
            {
                SelectedAction = TaskAction.OnlyDownload;
            }
            InitializeOutputFiles();
        }

        public QualityLinksViewModelBase QualityLinks { get; }

        /// <summary>
        /// The drives the free-space check asks; the machine's own when not set.
        /// </summary>
        public IFolderInfoService FolderInfoService { get; set; }

        public override bool IsSingleVideo()
        {
            return true;
        }

        /// <summary>
        /// The file type the chosen action writes.
        /// </summary>
        public OutputType GetOutputType()
        {
            switch (SelectedAction)
            {
                case TaskAction.DownloadAudio:
                    return OutputType.M4A;
                case TaskAction.ExtractAudio:
                    return OutputType.FromConversionType(ConversionType.MP3);
                case TaskAction.Convert:
                case TaskAction.ConvertAndExport:
                    return OutputType.FromConversionType(SelectedConversionType);
                default:
                    return OutputType.FromLink(SelectedLink());
            }
        }

        /// <summary>
        /// When the duration limit applies, the download continues from the wizard's Completed
        /// event instead of here.
        /// </summary>
        protected override void DownloadExecute()
        {
            if (_videoDurationConstraint.NeedToShow(new[] { _duration }, duration => duration))
            {
                var premiumPackSellingWizard =
                    _premiumPackSellingWizardFactory.CreateInstance(FvdPremiumPackPurchaseFormSource.VideoDurationConstraint);
                premiumPackSellingWizard.Completed += StartDownload;
                premiumPackSellingWizard.StartWithBarrier();
                return;
            }

            StartDownload();
        }

        /// <summary>
        /// The dialog of the drive that lacks the space.
        /// </summary>
        protected virtual void ShowNoFreeSpace(FreeSpaceCheckingResult checkingResult)
        {
            if (checkingResult == FreeSpaceCheckingResult.NoFreeSpaceOnOutputPath)
            {
                DravotoMessager.ShowMessageNoFreeSpaceOnOutputPath();
            }
            else
            {
                DravotoMessager.ShowMessageNoFreeSpaceOnTempPath();
            }
        }

        /// <summary>
        /// A drive without the space for the result refuses the download with its dialog.
        /// </summary>
        private void StartDownload()
        {
            _settings.LastSelectedQuality = SelectedLink().DownloadInfo.m_qualityID;
            var result = new VideoSelectionResult(_videoInfo, SelectedLink(),
                Path.Combine(OutputFile.Directory, OutputFile.FileName + GetOutputType().GetFileExtension()),
                SelectedAction, GetOutputType(), _duration, PersistentParameters.NotPersistent, NeedToExportToiTunes, false);
            var checkingResult = new FreeSpaceChecker(result, SelectedLink()) { InfoService = FolderInfoService }.Check();
            if (checkingResult != FreeSpaceCheckingResult.EnoughFreeSpace)
            {
                ShowNoFreeSpace(checkingResult);
                return;
            }
            SaveTypeAndFolders();
            SetViewClosedByRequest();
            RequestClose.Execute(result);
        }

        /// <summary>
        /// A download waits for a quality and a folder.
        /// </summary>
        protected override bool DownloadCanExecute()
        {
            return SelectedLink() != null && !string.IsNullOrEmpty(OutputFile.Directory);
        }

        protected override bool IsNothingSelect()
        {
            return SelectedLink() == null;
        }

        protected override void UpdateEstimatedVideoSize()
        {
            var link = SelectedLink();
            if (link == null || string.IsNullOrEmpty(OutputFile.Directory)) return;
            EstimatedVideoSize = new FreeSpaceChecker(SelectedAction.ToLastTaskAction(), OutputFile.Directory, SelectedConversionType, new[] { link }).NecessarySpace;
        }

        protected override void FillSizes()
        {
        }

        protected override void UpdateBrushes()
        {
        }

        protected override void UpdateCollection()
        {
        }

        private Link SelectedLink()
        {
            return SelectedAction == TaskAction.DownloadAudio
                ? new Link(_videoInfo.AudioLink, _duration)
                : QualityLinks?.SelectedLink;
        }
    }
}
