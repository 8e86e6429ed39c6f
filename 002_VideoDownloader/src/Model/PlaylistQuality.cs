namespace VideoDownloader.Model
{
    /// <summary>
    /// The quality chosen for every video of a playlist.
    /// </summary>
    public enum PlaylistQuality
    {
        HD
    }
}
