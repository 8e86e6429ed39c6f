namespace Analytics.Events.FVD
{
    /// <summary>
    /// Sent when the download of a playlist is started; size and duration sum the chosen videos.
    /// </summary>
    public class StartPlaylistDownloadEvent : DownloadEvent
    {
        public StartPlaylistDownloadEvent(int width, int height) : base(width, height) { }

        public int CountVideo { get; set; }
    }
}
