/*
 * Plain holder for a URL, a file path and a button-type string.
 */
namespace VideoDownloader.ViewModels
{
    public class UrlInfo
    {
        public string url { get; set; }
        public string urlFilePath;
        public string buttonType { get; set; }
    }
}
