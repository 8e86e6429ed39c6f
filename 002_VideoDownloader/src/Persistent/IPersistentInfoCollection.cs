/*
 * Lets a restored download entry be removed from the collection that holds it.
 */
using VideoDownloader.ViewModels;

namespace VideoDownloader.Persistent
{
    public interface IPersistentInfoCollection
    {
        void Remove(PersistentDownloadInfoViewModel infoViewModel);
    }
}
