/*
 * Nine task states, from Initializing through download, conversion and extraction phases to
 * Finished, Stopped or Error.
 */
namespace VideoDownloader.Enums
{
    public enum TaskStatus
    {
        Initializing,
        PausedDownloading,
        Downloading,
        Converting,
        Extracting,
        PausedConverting,
        Finished,
        Stopped,
        Error
    }
}
