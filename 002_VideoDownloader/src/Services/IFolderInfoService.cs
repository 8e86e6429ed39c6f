/*
 * Disk queries on a download path: free space, temp-disk check, format check.
 */
namespace VideoDownloader.Services
{
    public interface IFolderInfoService
    {
        double AvailableFreeSpace(string path);

        bool TempFolderIsOnSameSystemDisk(string path);

        void CheckPath(string path);
    }
}
