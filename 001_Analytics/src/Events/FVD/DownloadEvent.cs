namespace Analytics.Events.FVD
{
    /// <summary>
    /// Base for the download events: what was downloaded, in which format, size and length.
    /// Width and height are 0 for sound only.
    /// </summary>
    public abstract class DownloadEvent : IEvent
    {
        protected DownloadEvent(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// The output format or file extension, such as "MP4" or "mp4".
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// A TimeSpan as text, such as "00:05:30".
        /// </summary>
        public string Duration { get; set; }

        /// <summary>
        /// In bytes.
        /// </summary>
        public long Size { get; set; }
    }
}
