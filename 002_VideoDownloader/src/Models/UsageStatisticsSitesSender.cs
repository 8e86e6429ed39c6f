/*
 * Reports the site a download link points to as an analytics event in the "Download sites"
 * category.
 */
using System;
using Common.Extensions;
using GAnalytics;
using GAnalytics.Parameters.Events;

namespace VideoDownloader.Models
{
    public class UsageStatisticsSitesSender
    {
        private readonly AnalyticsCollectorBase _analyticsCollector;

        public UsageStatisticsSitesSender(AnalyticsCollectorBase analyticsCollector)
        {
            _analyticsCollector = analyticsCollector;
        }

        public void Send(string link)
        {
            Uri uri;
            // A link that is not a valid absolute URI leaves uri null, and nothing is sent.
            Uri.TryCreate(link, UriKind.Absolute, out uri);
            if (uri != null)
            {
                // An IP-address host is reported as it is; other hosts go through
                // ExtractDomainName. The subdomain becomes the label only when it is not empty.
                var domain = (uri.IsIpAddress()) ? uri.Host : uri.ExtractDomainName();
                var subdomain = uri.GetSubDomain();
                _analyticsCollector.Send(
                    string.IsNullOrEmpty(subdomain) ? new EventHit("Download sites", domain) : new EventHit("Download sites", domain, subdomain)
                );
            }
        }
    }
}
