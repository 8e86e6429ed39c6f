using System;
using System.Linq;

namespace Common.Extensions
{
    /// <summary>
    /// The parts of a link's host that usage statistics report.
    /// </summary>
    public static class UriExtensions
    {
        public static bool IsIpAddress(this Uri uri)
        {
            return uri.HostNameType == UriHostNameType.IPv4 || uri.HostNameType == UriHostNameType.IPv6;
        }

        /// <summary>
        /// The host's last two labels: "www.youtube.com" gives "youtube.com".
        /// </summary>
        public static string ExtractDomainName(this Uri uri)
        {
            return string.Join(".", uri.Host.Split('.').Reverse().Take(2).Reverse());
        }

        /// <summary>
        /// What stands before the domain name: "m.youtube.com" gives "m", "youtube.com" gives "".
        /// </summary>
        public static string GetSubDomain(this Uri uri)
        {
            return string.Join(".", uri.Host.Split('.').Reverse().Skip(2).Reverse());
        }
    }
}
