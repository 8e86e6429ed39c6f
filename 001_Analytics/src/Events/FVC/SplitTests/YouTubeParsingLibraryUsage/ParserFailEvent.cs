namespace Analytics.Events.FVC.SplitTests.YouTubeParsingLibraryUsage
{
    /// <summary>
    /// Sent when one parser failed on a YouTube video; another one may still succeed.
    /// </summary>
    public class ParserFailEvent : ExperimentGroupEvent
    {
        public ParserFailEvent(IExperimentGroup group, string parserName) : base(group)
        {
            ParserName = parserName;
        }

        public string ParserName { get; }
    }
}
