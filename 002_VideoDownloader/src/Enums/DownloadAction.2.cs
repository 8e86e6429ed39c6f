namespace VideoDownloader.Enums
{
    /// <summary>
    /// What a task does once the video is fetched.
    /// </summary>
    public enum DownloadAction
    {
        Download,
        ExtractAudio,
        DownloadAndConvert
    }
}
