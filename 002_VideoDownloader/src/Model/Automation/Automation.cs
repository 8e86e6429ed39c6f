namespace VideoDownloader.Model.Automation
{
    /// <summary>
    /// The quality that automatic downloads take.
    /// </summary>
    public enum AutoQuality
    {
    }

    /// <summary>
    /// What automatic downloads do with a video.
    /// </summary>
    public enum AutoAction
    {
    }
}
