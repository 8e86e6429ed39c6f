using System;
using FMDownloaderSDK;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.TaskParameter
{
    /// <summary>
    /// What a task is to do: the page, what the user chose, and where the file goes.
    /// </summary>
    public interface ISubtaskInfo
    {
        string Url { get; }
        string Title { get; }
        SiteID SiteID { get; }
        bool IsAdult { get; }
        TimeSpan Duration { get; }
        TaskAction SelectedAction { get; }

        /// <summary>
        /// The quality of a task of one video; null for a playlist.
        /// </summary>
        QualityInfo SelectedQuality { get; }
        OutputType OutputType { get; }

        /// <summary>
        /// The output file with its extension; for a playlist, its folder.
        /// </summary>
        string OutputName { get; }

        bool NeedToExportToiTunes { get; }
    }
}
