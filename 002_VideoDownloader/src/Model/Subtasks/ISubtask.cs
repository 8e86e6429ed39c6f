using VideoDownloader.Model.Tasks;

namespace VideoDownloader.Model.Subtasks
{
    /// <summary>
    /// One video of a playlist or of an episode.
    /// </summary>
    public interface ISubtask : ITask
    {
    }
}
