using System;
using VideoDownloader.Enums;

namespace VideoDownloader.Models
{
    /// <summary>
    /// Contract for one download task, with progress, status, control methods and change events.
    /// </summary>
    public interface ITask
    {
        double Progress { get; set; }

        TaskError Error { get; set; }

        TaskStatus Status { get; set; }

        DownloadAction Action { get; }

        double Downloaded { get; }

        TimeSpan EstimatedTime { get; }

        double Speed { get; }
 
        string URL { get; }

        Link VideoLink { get; }

        TaskParameters Parameters { get; }

        /// <summary>
        /// True when the task downloads over RTMP.
        /// </summary>
        bool IsRTMPTask { get; }

        event EventHandler StatusChanged;

        event EventHandler ProgressChanged;

        event EventHandler Completed;

        /// <summary>
        /// Raised when audio extraction during the download fails.
        /// </summary>
        event EventHandler RealTimeExtractionFailed;

        void Start();

        void Pause();

        void Resume();

        void Stop();

        void Restart();
    }
}
