/*
 * Each selection result's Visit calls the overload for its own type.
 */
namespace VideoDownloader.Model.Services
{
    public interface ISelectionResultVisitor
    {
        void Visit(PlaylistSelectionResult selectionResult);
        void Visit(VideoSelectionResult selectionResult);
    }
}
