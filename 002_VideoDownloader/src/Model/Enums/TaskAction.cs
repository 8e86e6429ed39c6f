namespace VideoDownloader.Model.Enums
{
    /// <summary>
    /// What a task does with a video.
    /// </summary>
    public enum TaskAction
    {
        Download,
        Convert,
        Extract
    }
}
