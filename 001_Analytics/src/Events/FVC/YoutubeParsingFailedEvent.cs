/*
 * Carries a URL and an error message; GoogleAnalyticsSender reports the event under the
 * ParsingErrors category.
 */
namespace Analytics.Events.FVC
{
    public class YoutubeParsingFailedEvent : IEvent
    {
        public YoutubeParsingFailedEvent(string errorUrl, string errorMessage)
        {
            ErrorUrl = errorUrl;
            ErrorMessage = errorMessage;
        }

        public string ErrorUrl { get; }

        public string ErrorMessage { get; }
    }
}
