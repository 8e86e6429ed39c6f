using SplitTesting.Tests;

namespace Analytics.Events.FVC.SplitTests.YouTubeParsingLibraryUsage
{
    /// <summary>
    /// Whether YouTube pages are parsed with the parsing library; the parser events carry its
    /// group, and its first roll is reported as the first start.
    /// </summary>
    public class YouTubeParsingLibraryUsageSplitTest : ISplitTest
    {
        public static class Groups
        {
            public static readonly SplitTestGroup Enabled = new SplitTestGroup("Enabled");
        }

        public string Identifier => "YouTubeParsingLibraryUsage";
        public string PaymentParametersIdentifier => "youtube_parsing_library_usage";
        public SplitTestGroup CurrentGroup { get; set; } = Groups.Enabled;
    }
}
