namespace Analytics.Events.FVD
{
    /// <summary>
    /// Marker event, sent when a YouTube page was parsed.
    /// </summary>
    public class YoutubeParsingSucceedEvent : IEvent
    {
    }
}
