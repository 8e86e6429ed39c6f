namespace VideoDownloader.Model.Services
{
    /// <summary>
    /// Puts the program's mark on the videos of the free build; Disabled marks nothing.
    /// </summary>
    public class WatermarkService
    {
        public static readonly WatermarkService Disabled = new WatermarkService();
    }
}
