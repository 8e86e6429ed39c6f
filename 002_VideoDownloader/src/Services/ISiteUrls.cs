/*
 * Supplies the intro video and donation page addresses for the running application.
 */
namespace VideoDownloader.Services {
    public interface ISiteUrls {
        string IntroVideoUrl { get; }

        string DonateUrl { get; }
    }
}
