/*
 * Which stage of a task failed: initialization, download, extraction or conversion.
 */
namespace VideoDownloader.Enums
{
    public enum TaskErrorType
    {
        Initialization,
        Download,
        Extract,
        Conversion,
    }
}
