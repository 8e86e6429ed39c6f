/*
 * Names the stage at which a task was interrupted, with separate error stages.
 */
namespace VideoDownloader.Persistent
{
    public enum BreakingStage
    {
        Parsing,
        Downloading,
        DownloadingError,
        Converting,
        ConvertingError,
        Extracting
    }
}
