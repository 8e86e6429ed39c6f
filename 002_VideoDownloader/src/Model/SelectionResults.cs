using System;
using System.Collections.Generic;
using FMDownloaderSDK;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Services;
using VideoDownloader.Model.TaskParameter;

namespace VideoDownloader.Model
{
    /// <summary>
    /// What the user chose on a picker: the page's info, what to do with it and where the output
    /// goes. A visitor makes the task row that fits the kind of result.
    /// </summary>
    [Serializable]
    public abstract class AbstractSelectionResult
    {
        protected AbstractSelectionResult(AbstractInfo abstractVideoInfo, string outputPath, OutputType outputType,
            TaskAction selectedAction, bool needToExportToiTunes, PersistentParameters persistentParameters)
        {
            AbstractVideoInfo = abstractVideoInfo;
            OutputPath = outputPath;
            OutputType = outputType;
            SelectedAction = selectedAction;
            NeedToExportToiTunes = needToExportToiTunes;
            PersistentParameters = persistentParameters;
        }

        public AbstractInfo AbstractVideoInfo { get; }

        /// <summary>
        /// The quality each video of the result is downloaded in; the task's creator fills it.
        /// </summary>
        public Dictionary<SingleVideoInfo, QualityInfo> VideoQualityInfoMap { get; set; }

        public PersistentParameters PersistentParameters { get; set; }
        public string OutputPath { get; }
        public OutputType OutputType { get; }
        public TaskAction SelectedAction { get; }
        public bool NeedToExportToiTunes { get; }

        public abstract void Visit(ISelectionResultVisitor visitor);
    }

    /// <summary>
    /// One video in the quality of the chosen link; the output path is the file with its
    /// extension.
    /// </summary>
    [Serializable]
    public class VideoSelectionResult : AbstractSelectionResult
    {
        public VideoSelectionResult(AbstractInfo videoInfo, Link link, string outputPath, TaskAction selectedAction,
            OutputType outputType, TimeSpan duration, PersistentParameters persistentParameters,
            bool needToExportToiTunes, bool isAutomation)
            : base(videoInfo, outputPath, outputType, selectedAction, needToExportToiTunes, persistentParameters)
        {
            Link = link;
            Duration = duration;
            IsAutomation = isAutomation;
        }

        public Link Link { get; }
        public QualityInfo QualityInfo => Link.DownloadInfo;
        public TimeSpan Duration { get; }

        /// <summary>
        /// The choice was made by automatic downloading, not by the user.
        /// </summary>
        public bool IsAutomation { get; }

        public override void Visit(ISelectionResultVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// The checked videos of a playlist in one quality; the output path is the playlist's folder.
    /// </summary>
    [Serializable]
    public class PlaylistSelectionResult : AbstractSelectionResult
    {
        public PlaylistSelectionResult(ListVideoInfo originalListVideoInfo, ListVideoInfo selectedListVideoInfo,
            string outputPath, OutputType outputType, TaskAction selectedAction, bool needToExportToiTunes,
            PlaylistQuality playlistQuality, PersistentParameters persistentParameters)
            : base(selectedListVideoInfo, outputPath, outputType, selectedAction, needToExportToiTunes, persistentParameters)
        {
            OriginalListVideoInfo = originalListVideoInfo;
            SelectedQuality = playlistQuality;
        }

        public ListVideoInfo OriginalListVideoInfo { get; }
        public PlaylistQuality SelectedQuality { get; }

        /// <summary>
        /// Where each item of a saved playlist stopped, in the order of the items.
        /// </summary>
        public List<PersistentParameters> SubtasksPersistentParameters { get; set; }

        public override void Visit(ISelectionResultVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
