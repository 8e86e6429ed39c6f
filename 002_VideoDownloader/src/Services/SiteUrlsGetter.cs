/*
 * Builds the site's donation and intro video addresses once, at construction, from the application
 * type and the site language code. Each address joins the main link, the language part and a page
 * path, and the path carries a from query value naming the program. CombineUrls does the joining,
 * so the parts meet at single slashes. Both values are fixed after construction.
 */
using VideoDownloader.Common.ApplicationSettings;

namespace VideoDownloader.Services {
    using VideoDownloader.Tools;

    public class SiteUrlsGetter : ISiteUrls {
        private const string _dravotoMainLink = @"http://www.videotools.example";
        private const string _dravotoDonateLink = @"help_us/?from={0}";
        private const string _introVideoLinkTemplate = "{0}/?from={1}";

        /// <summary>
        /// For example, VideoDownloader with a language code of en gives a DonateUrl ending in
        /// /en/help_us/?from=FVD and an IntroVideoUrl ending in
        /// /en/free_video_downloader/?from=FVD.
        /// </summary>
        public SiteUrlsGetter(ApplicationType app, ISiteCulture siteCulture) {
            var urlNamePart = siteCulture.GetSiteLanguageCodeByCulture();
            var refererProgramName = GetRefererProgramName(app);
            var introLink = GetIntroVideoLink(app);
            this.DonateUrl = CombineUrls(_dravotoMainLink, urlNamePart, string.Format(_dravotoDonateLink, refererProgramName));
            this.IntroVideoUrl = CombineUrls(_dravotoMainLink, urlNamePart, string.Format(_introVideoLinkTemplate, introLink, refererProgramName));
        }

        /// <summary>
        /// An unrecognised application type yields an empty path here and an empty name below, so
        /// the intro template reduces to /?from= and CombineUrls strips its leading slash.
        /// </summary>
        private static string GetIntroVideoLink(ApplicationType app) {
            switch (app) {
                case ApplicationType.VideoDownloader:
                    return @"free_video_downloader";
                case ApplicationType.MusicBoxPro:
                    return @"free_music_box";
                case ApplicationType.YouTubeMp3Converter:
                    return @"free_youtube_converter";
                case ApplicationType.VideoConverter:
                    return @"free_video_converter";
                default:
                    return string.Empty;
            }
        }

        private static string GetRefererProgramName(ApplicationType app) {
            switch (app) {
                case ApplicationType.VideoDownloader:
                    return "FVD";
                case ApplicationType.MusicBoxPro:
                    return "MB";
                case ApplicationType.YouTubeMp3Converter:
                    return "FYC";
                case ApplicationType.VideoConverter:
                    return "FVC";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Trailing slashes of the first part and leading slashes of the second are removed before
        /// joining, so a/ and /b give a/b.
        /// </summary>
        private static string CombineUrls(string url1, string url2) {
            url1 = url1.TrimEnd('/');
            url2 = url2.TrimStart('/');
            return string.Format("{0}/{1}", url1, url2);
        }

        /// <summary>
        /// Only the third part's leading slashes are trimmed here; the first two parts go through
        /// the two-part overload.
        /// </summary>
        private static string CombineUrls(string url1, string url2, string url3) {
            url3 = url3.TrimStart('/');
            return string.Format("{0}/{1}", CombineUrls(url1, url2), url3);
        }

        public string IntroVideoUrl { get; private set; }

        public string DonateUrl { get; private set; }
    }
}
