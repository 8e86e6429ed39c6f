namespace Analytics.Events.FVD
{
    /// <summary>
    /// Marker event, sent at start only by the free edition for web downloader users.
    /// </summary>
    public class FreeFvdForWebDownloaderApplicationLaunchEvent : IEvent
    {
    }
}
