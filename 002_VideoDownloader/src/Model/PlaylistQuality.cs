namespace VideoDownloader.Model
{
    /// <summary>
    /// The quality chosen for every video of a playlist; SoundOnly is the audio alone, Unable a
    /// quality that could not be told.
    /// </summary>
    public enum PlaylistQuality
    {
        FullHD,
        HD,
        DVD,
        TV,
        Mobile,
        AUDIO,
        SoundOnly = AUDIO,
        Unable
    }
}
