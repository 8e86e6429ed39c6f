/*
 * Turns an item into a persistent task record tagged with its queue position.
 */
namespace VideoDownloader.Persistent
{
    public interface IPersistable
    {
        IPersistentTask CreatePersistentTask(int queuePosition);
    }
}
