/*
 * Four values for an overall state: working, paused, completed, error.
 */
namespace VideoDownloader.Enums
{
    public enum AllTasksState
    {
        Working,
        Paused,
        Completed,
        Error

    }
}
