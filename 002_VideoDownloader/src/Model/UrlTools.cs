using System;
using System.Linq;
using FMDownloaderSDK;

namespace VideoDownloader.Model
{
    /// <summary>
    /// The site an address belongs to.
    /// </summary>
    public class SiteInfo
    {
        public SiteInfo(SiteID siteID)
        {
            SiteID = siteID;
        }

        public SiteID SiteID { get; }
    }

    public static class UrlTools
    {
        /// <summary>
        /// The site whose name is a label of the address's host ("www.youtube.com" is Youtube,
        /// "mail.ru" is Mail_ru). An address of no known site gives Invalid, or null when
        /// onlyKnownSites is set.
        /// </summary>
        public static SiteInfo GetSiteByUrl(string url, bool onlyKnownSites)
        {
            Uri uri;
            var host = Uri.TryCreate(url, UriKind.Absolute, out uri) ? "." + uri.Host.ToLowerInvariant() : string.Empty;
            var site = Enum.GetValues(typeof(SiteID)).Cast<SiteID>()
                .FirstOrDefault(id => id != SiteID.Invalid && host.Contains("." + id.ToString().ToLowerInvariant().Replace('_', '.')));
            return site == SiteID.Invalid && onlyKnownSites ? null : new SiteInfo(site);
        }
    }
}
