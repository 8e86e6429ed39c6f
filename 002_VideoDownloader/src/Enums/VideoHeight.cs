namespace VideoDownloader.Enums
{
    /// <summary>
    /// Reprezents video quality.
    /// </summary>
    public enum VideoHeight
    {
        /// <summary>
        /// Video quality 320x180
        /// </summary>
        _180p,

        /// <summary>
        /// Video quality 426x240
        /// </summary>
        _240p,

        /// <summary>
        /// Video quality 640x360
        /// </summary>
        _360p,

        /// <summary>
        /// Video quality 854x480
        /// </summary>
        _480p,

        /// <summary>
        /// Video quality 1280x720.
        /// </summary>
        _720p,

        /// <summary>
        /// Video quality 1920x1080.
        /// </summary>
        _1080p,

        /// <summary>
        /// Video quality 4K. Tends to be at least 3840 pixels wide
        /// </summary>
        _4K
    }
}
