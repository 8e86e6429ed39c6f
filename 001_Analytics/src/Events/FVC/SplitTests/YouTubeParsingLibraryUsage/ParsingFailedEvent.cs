namespace Analytics.Events.FVC.SplitTests.YouTubeParsingLibraryUsage
{
    /// <summary>
    /// Sent when no parser could read a single YouTube video, for the user's parsing library group.
    /// </summary>
    public class ParsingFailedEvent : ExperimentGroupEvent
    {
        public ParsingFailedEvent(IExperimentGroup group) : base(group) { }
    }
}
