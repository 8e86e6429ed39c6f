namespace Analytics.Events.FVD
{
    /// <summary>
    /// Sent for each video of a playlist when its download is started, with its estimated size.
    /// </summary>
    public class StartDownloadEvent : DownloadEvent
    {
        public StartDownloadEvent(string format, string duration, int width, int height, long size)
            : base(width, height)
        {
            Format = format;
            Duration = duration;
            Size = size;
        }
    }
}
