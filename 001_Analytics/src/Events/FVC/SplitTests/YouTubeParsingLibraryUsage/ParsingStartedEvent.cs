namespace Analytics.Events.FVC.SplitTests.YouTubeParsingLibraryUsage
{
    /// <summary>
    /// Sent when a parser starts on a YouTube video, naming the parser's type.
    /// </summary>
    public class ParsingStartedEvent : ExperimentGroupEvent
    {
        public ParsingStartedEvent(IExperimentGroup group, string parserTypeName) : base(group)
        {
            ParserTypeName = parserTypeName;
        }

        public string ParserTypeName { get; }
    }
}
