/*
 * Steps of opening a media file: opening, logging in, login success, getting info.
 */
namespace VideoDownloader.Enums
{
    public enum MediaFileStatus
    {
        Opening,
        LoggingIn,
        LogginSuccess,
        GettingInfo,

    }
}
