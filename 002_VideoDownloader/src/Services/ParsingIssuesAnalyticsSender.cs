/*
 * Reports YouTube parsing failures to analytics.
 */
using Analytics;
using Analytics.Events.FVC.SplitTests.YouTubeParsingLibraryUsage;
using SplitTesting.Tests;
using YoutubeContentsExtractor.Interfaces;

namespace VideoDownloader.Services
{
    public class ParsingIssuesAnalyticsSender : IParsingIssuesAnalyticsSender
    {
        private readonly IAnalytics _analytics;

        public ParsingIssuesAnalyticsSender(IAnalytics analytics)
        {
            _analytics = analytics;
        }

        /// <summary>
        /// The sender, issue type and message are not used; every call sends one ParsingFailedEvent
        /// tagged with the split test's Enabled group.
        /// </summary>
        public void SendDiagnosticInfo(object sender, YoutubeIssueTypes issueType, string message)
        {
            _analytics.HandleEvent(
                new ParsingFailedEvent(YouTubeParsingLibraryUsageSplitTest.Groups.Enabled));
        }
    }
}
