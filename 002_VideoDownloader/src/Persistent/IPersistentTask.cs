/*
 * A saved task that keeps its temporary file names and rebuilds a download view model against the
 * main view model.
 */
using System.Collections.Generic;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Persistent
{
    public interface IPersistentTask
    {
        List<string> TempFileNames { get; set; }
        PersistentDownloadInfoViewModel Restore(MainViewModel mainViewModel);
    }
}
