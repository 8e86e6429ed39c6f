using System;
using System.IO;
using System.Linq;
using Common.Features;
using FMDownloaderSDK;
using GAnalytics;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Models;
using VideoDownloader.Services;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// The picker of one video: its qualities, best first, the last one used chosen; the audio
    /// link when the audio alone is downloaded.
    /// </summary>
    public class QualitySelectViewModel : BaseQualitySelectViewModel
    {
        private readonly SingleVideoInfo _videoInfo;
        private readonly TimeSpan _duration;

        public QualitySelectViewModel(SingleVideoInfo videoInfo, IMainModel mainModel, IUserSettings settings,
            AnalyticsCollectorBase conversionFormatAnalyticsCollector, IBusinessFeature premiumConvertionFeature)
            : base(mainModel, settings, conversionFormatAnalyticsCollector, premiumConvertionFeature)
        {
            _videoInfo = videoInfo;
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

        protected override void DownloadExecute()
        {
            _settings.LastSelectedQuality = SelectedLink().DownloadInfo.m_qualityID;
            var result = new VideoSelectionResult(_videoInfo, SelectedLink(),
                Path.Combine(OutputFile.Directory, OutputFile.FileName + GetOutputType().GetFileExtension()),
                SelectedAction, GetOutputType(), _duration, PersistentParameters.NotPersistent, NeedToExportToiTunes, false);
            SaveTypeAndFolders();
            SetViewClosedByRequest();
            RequestClose.Execute(result);
        }

        protected override bool DownloadCanExecute()
        {
            return SelectedLink() != null;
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
