namespace VideoDownloader.Model
{
    /// <summary>
    /// Whether the files of a download fit on the disks they go to.
    /// </summary>
    public enum FreeSpaceCheckingResult
    {
        EnoughFreeSpace,
        NoFreeSpaceOnTempPath,
        NoFreeSpaceOnOutputPath
    }
}
