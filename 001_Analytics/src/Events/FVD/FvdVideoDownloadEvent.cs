namespace Analytics.Events.FVD
{
    /// <summary>
    /// Sent when a video has been downloaded; the format is the file extension without the dot.
    /// </summary>
    public class FvdVideoDownloadEvent : DownloadEvent
    {
        public FvdVideoDownloadEvent(long fileSize, string fileExtension, int width, int height, string duration)
            : base(width, height)
        {
            Format = fileExtension;
            Duration = duration;
            Size = fileSize;
        }
    }
}
