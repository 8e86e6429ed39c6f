/*
 * Adds two extension methods to the SDK's SiteID: one picks a site's bundled thumbnail bitmap from
 * the Common resources, the other tells whether the site is in a fixed adult set. Both are plain
 * switches with no shared state. A value added to SiteID therefore has no image and counts as not
 * adult until it gets a case here.
 */
using System.Drawing;

using VideoDownloader.Properties;

using FMDownloaderSDK;

namespace VideoDownloader.Enums
{
    public static class SiteIDExtensions
    {
        /// <summary>
        /// Each listed ID returns the resource property's Bitmap. Images don't identify a site
        /// uniquely, since two IDs share one further down.
        /// </summary>
        public static Bitmap GetSiteThumbnail(this SiteID siteID)
        {
            switch (siteID)
            {
                case SiteID.Break:
                    return Common.Properties.Resources._break;
                case SiteID.Cc:
                    return Common.Properties.Resources.comedycentral;
                case SiteID.Dailymotion:
                    return Common.Properties.Resources.dailymotion;
                case SiteID.Facebook:
                    return Common.Properties.Resources.facebook;
                case SiteID.Google:
                    return Common.Properties.Resources.google;
                case SiteID.Hulu:
                    return Common.Properties.Resources.hulu;
                case SiteID.Jizzhut:
                    return Common.Properties.Resources.jizzhut;
                case SiteID.Liveleak:
                    return Common.Properties.Resources.liveleak;
                case SiteID.Mporn:
                    return Common.Properties.Resources.megaporn;
                case SiteID.Megavideo:
                    return Common.Properties.Resources.megavideo;
                case SiteID.Metacafe:
                    return Common.Properties.Resources.metacafe;
                case SiteID.Mtvgermany:
                    return Common.Properties.Resources.mtv;
                // Same resource as the case just above, so both IDs show an identical thumbnail.
                case SiteID.Mtvusa:
                    return Common.Properties.Resources.mtv;
                case SiteID.Novamov:
                    return Common.Properties.Resources.myvideo;
                case SiteID.Niconico:
                    return Common.Properties.Resources.nicovideo;
                case SiteID.Photobucket:
                    return Common.Properties.Resources.photobucket;
                case SiteID.Pornhub:
                    return Common.Properties.Resources.pornhub;
                case SiteID.Pornotube:
                    return Common.Properties.Resources.pornotube;
                case SiteID.Redtube:
                    return Common.Properties.Resources.redtube;
                case SiteID.Sps:
                    return Common.Properties.Resources.southparkstudios;
                case SiteID.Stupidvideos:
                    return Common.Properties.Resources.stupid;
                case SiteID.Tds:
                    return Common.Properties.Resources.thedailyshow;
                case SiteID.Tube8:
                    return Common.Properties.Resources.tube8;
                case SiteID.Veoh:
                    return Common.Properties.Resources.veoh;
                case SiteID.Vimeo:
                    return Common.Properties.Resources.vimeo;
                case SiteID.Xhamster:
                    return Common.Properties.Resources.xhamster;
                case SiteID.Xnxx:
                    return Common.Properties.Resources.xnxx;
                case SiteID.Xvideos:
                    return Common.Properties.Resources.xvideos;
                case SiteID.Youjizz:
                    return Common.Properties.Resources.youjizz;
                case SiteID.Youporn:
                    return Common.Properties.Resources.youporn;
                case SiteID.Youtube:
                    return Common.Properties.Resources.youtube;
                case SiteID.Vevo:
                    return Common.Properties.Resources.vevo;
            }

            // Any ID without a case reaches this line, so callers must accept a null thumbnail.
            return null;
        }

        /// <summary>
        /// Returns true for exactly the nine IDs listed below and false for every other value,
        /// including numbers that match no SiteID member.
        /// </summary>
        public static bool IsAdult(this SiteID siteID)
        {
            switch (siteID)
            {
                case SiteID.Pornhub:
                case SiteID.Pornotube:
                case SiteID.Redtube:
                case SiteID.Xvideos:
                case SiteID.Mporn:
                case SiteID.Xhamster:
                case SiteID.Tube8:
                case SiteID.Youjizz:
                case SiteID.Youporn:
                    return true;
                default:
                    return false;
            }
        }
    }
}
