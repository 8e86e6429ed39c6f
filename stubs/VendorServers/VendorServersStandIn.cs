// Stand-in for the maker's payment, price and GeoIP servers. Pass it where the program takes its
// HttpClientHandler. Prices come from the local data in prices.json beside this file, the country
// from this machine's region; the payment server makes PayPal links from what it is asked, and
// its payment check always answers unpaid. Other requests get 404.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace Stubs.VendorServers
{
    public class VendorServersStandIn : HttpClientHandler
    {
        /// <summary>
        /// The addresses asked, in order.
        /// </summary>
        public readonly List<Uri> Requests = new List<Uri>();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var uri = request.RequestUri;
            lock (Requests) Requests.Add(uri);
            var query = uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair.Length > 1 ? pair[1] : string.Empty));
            string body = null;
            if (uri.AbsolutePath.EndsWith("/packprices.php"))
            {
                using (var prices = Assembly.GetExecutingAssembly().GetManifestResourceStream("Stubs.VendorServers.prices.json"))
                {
                    body = new StreamReader(prices).ReadToEnd();
                }
            }
            else if (uri.Host.StartsWith("geoip."))
            {
                body = "{\"country\": \"" + RegionInfo.CurrentRegion.TwoLetterISORegionName + "\", \"region\": \"\", \"city\": \"\"}";
            }
            else if (uri.Host.Contains("payments.") && uri.AbsolutePath == "/paypal")
            {
                body = "https://www.paypal.com/cgi-bin/webscr?cmd=_xclick&business=paypal%40payments.example&item_name="
                       + Uri.EscapeDataString(query["product"]) + "&amount=" + query["amount"] + "&currency_code=" + query["currency"]
                       + "&lc=" + Uri.EscapeDataString(query.TryGetValue("lc", out var lc) ? lc : string.Empty);
            }
            else if (uri.Host.Contains("payments.") && uri.AbsolutePath == "/check")
            {
                body = "{\"paid\": false}";
            }
            else if (uri.Host.Contains("payments.") || uri.Host.Contains("statistics."))
            {
                body = string.Empty;
            }
            return Task.FromResult(body == null
                ? new HttpResponseMessage(HttpStatusCode.NotFound)
                : new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(body, Encoding.UTF8) });
        }
    }
}
