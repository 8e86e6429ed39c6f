// Stands for the maker's site-scraping SDK FMDownloaderSDK, which is not available here: only the
// members that the compiled files use.
namespace FMDownloaderSDK
{
    /// <summary>
    /// The sites the SDK can read.
    /// </summary>
    public enum SiteID
    {
        Youtube,
        Facebook,
        Niconico
    }
}
