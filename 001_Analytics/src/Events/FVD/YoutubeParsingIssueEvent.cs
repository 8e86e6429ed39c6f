namespace Analytics.Events.FVD
{
    /// <summary>
    /// Sent when the YouTube parser reports an issue that did not stop it.
    /// </summary>
    public class YoutubeParsingIssueEvent : IEvent
    {
        public YoutubeParsingIssueEvent(string issue)
        {
            Issue = issue;
        }

        public string Issue { get; }
    }
}
