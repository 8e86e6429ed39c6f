namespace Analytics.Events.FVC.SplitTests.YouTubeParsingLibraryUsage
{
    /// <summary>
    /// Sent when a single YouTube video was parsed, for the user's parsing library group.
    /// </summary>
    public class ParsingSucceededEvent : ExperimentGroupEvent
    {
        public ParsingSucceededEvent(IExperimentGroup group) : base(group) { }
    }
}
