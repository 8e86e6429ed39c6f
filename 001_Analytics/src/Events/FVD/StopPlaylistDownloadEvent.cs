namespace Analytics.Events.FVD
{
    /// <summary>
    /// Sent when the download of a playlist has ended, with what was downloaded of it.
    /// </summary>
    public class StopPlaylistDownloadEvent : DownloadEvent
    {
        public StopPlaylistDownloadEvent(int width, int height) : base(width, height) { }

        public int CountVideo { get; set; }
    }
}
