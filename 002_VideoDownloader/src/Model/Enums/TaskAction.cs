namespace VideoDownloader.Model.Enums
{
    /// <summary>
    /// What a task does with a video. A task goes through Download, Convert, Extract and Encode;
    /// the user chooses OnlyDownload, DownloadAudio, Convert, ConvertAndExport or ExtractAudio.
    /// </summary>
    public enum TaskAction
    {
        Download,
        Convert,
        Extract,
        Encode,
        OnlyDownload,
        DownloadAudio,
        ExtractAudio,
        ConvertAndExport
    }

    public static class TaskActionExtensions
    {
        /// <summary>
        /// The action a task ends with for the user's choice: Convert for a conversion, Extract
        /// for an audio extraction, Download for a file kept as downloaded.
        /// </summary>
        public static TaskAction ToLastTaskAction(this TaskAction selectedAction)
        {
            switch (selectedAction)
            {
                case TaskAction.Convert:
                case TaskAction.ConvertAndExport:
                    return TaskAction.Convert;
                case TaskAction.ExtractAudio:
                    return TaskAction.Extract;
                default:
                    return TaskAction.Download;
            }
        }
    }
}
