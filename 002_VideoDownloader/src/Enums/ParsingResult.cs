/*
 * Thirteen parsing outcomes: Success, plus values for failures, internet and region problems,
 * account and login steps, another site, no links and cancellation.
 */
namespace VideoDownloader.Enums
{
    public enum ParsingResult
    {
        Success,
        Failed,
        InternetProblems,
        InvalidRegionError,
        MTVFullEpisodes,
        SavedAccountsLoginFailed,
        NewAccountFailed,
        NewAccountSuccess,
        NewAccountRightNotThisVideo,
        ChangingPassword,
        AnotherSite,
        NoLinks,
        CancelParsing
    }
}
