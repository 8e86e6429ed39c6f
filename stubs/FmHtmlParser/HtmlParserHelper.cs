// Stands for the maker's page parser (FmHtmlParser), which is not available here: the hooks and
// events that the program sets, raised by the replacement HtmlParser for YouTube addresses as
// their names say.
using System;

namespace FmHtmlParser
{
    public static class HtmlParserHelper
    {
        public static Action OnYoutubeParsingSucceeded;

        /// <summary>
        /// The address and the error's message.
        /// </summary>
        public static Action<string, string> OnYoutubeFailed;

        /// <summary>
        /// What went wrong while the page was read, though it was read.
        /// </summary>
        public static Action<string> OnYoutubeIssueOccured;

        /// <summary>
        /// The name of the parser that starts.
        /// </summary>
        public static event Action<string> OnYoutubeParseStarted;

        /// <summary>
        /// The name of the parser that failed.
        /// </summary>
        public static event Action<string> OnYoutubeParserFailOccured;

        public static event Action<string, Exception> ExternalYouTubeParserErrorOccured;
        public static event Action OnYoutubeSingleVideoParseSucceeded;
        public static event Action OnYoutubeSingleVideoParseFailed;

        internal static void RaiseParseStarted(string parserName)
        {
            OnYoutubeParseStarted?.Invoke(parserName);
        }

        internal static void RaiseSucceeded(bool singleVideo)
        {
            OnYoutubeParsingSucceeded?.Invoke();
            if (singleVideo) OnYoutubeSingleVideoParseSucceeded?.Invoke();
        }

        internal static void RaiseIssue(string issue)
        {
            OnYoutubeIssueOccured?.Invoke(issue);
        }

        internal static void RaiseFailed(string url, Exception error, string parserName)
        {
            OnYoutubeParserFailOccured?.Invoke(parserName);
            ExternalYouTubeParserErrorOccured?.Invoke(url, error);
            OnYoutubeSingleVideoParseFailed?.Invoke();
            OnYoutubeFailed?.Invoke(url, error.Message);
        }
    }
}
