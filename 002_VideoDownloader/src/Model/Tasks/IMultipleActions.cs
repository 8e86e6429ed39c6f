using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.Tasks
{
    /// <summary>
    /// Something that goes through several actions (download, then convert, ...).
    /// </summary>
    public interface IMultipleActions
    {
        TaskAction CurrentAction { get; set; }
    }
}
