using Analytics.Google.DSL;

namespace Analytics.Google
{
    /// <summary>
    /// Entry point for the fluent builder, and each access returns a fresh builder.
    /// </summary>
    internal static class Build
    {
        /// <summary>
        /// Fluent creating HttpContent to Google Analytics.
        /// </summary>
        public static FormUrlEncodedContentForGoogleAnalyticsBuilder HttpContentForGoogleAnalytics =>
            new FormUrlEncodedContentForGoogleAnalyticsBuilder();
    }
}
