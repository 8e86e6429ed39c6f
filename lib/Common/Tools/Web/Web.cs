using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Common.Tools.Web
{
    /// <summary>
    /// The program's HTTP client over a given handler (the one that carries the program's user
    /// agent).
    /// </summary>
    public class CustomHttpClient : HttpClient
    {
        public CustomHttpClient(HttpMessageHandler handler)
            : base(handler, false)
        {
            Timeout = TimeSpan.FromSeconds(30);
        }
    }

    /// <summary>
    /// Where the user is, as the GeoIP server tells: {"country": "US", "region": "...", "city": "..."}.
    /// Asked once; empty when the server can't be reached.
    /// </summary>
    public class GeoIpDataGetter
    {
        private readonly Lazy<JObject> _answer;

        public GeoIpDataGetter(HttpMessageHandler handler)
        {
            _answer = new Lazy<JObject>(() =>
            {
                try
                {
                    using (var client = new HttpClient(handler, false) { Timeout = TimeSpan.FromSeconds(10) })
                    {
                        return JObject.Parse(client.GetStringAsync("https://geoip.vendor.example/json").Result);
                    }
                }
                catch (Exception)
                {
                    return new JObject();
                }
            });
        }

        public static GeoIpDataGetter Instance { get; } = new GeoIpDataGetter(new HttpClientHandler());

        /// <summary>
        /// The country's two-letter code.
        /// </summary>
        public string CurrentCountry => (string)_answer.Value["country"] ?? string.Empty;

        public GeoData GeoData => new GeoData((string)_answer.Value["region"] ?? string.Empty, (string)_answer.Value["city"] ?? string.Empty);
    }

    public class GeoData
    {
        public GeoData(string region, string city)
        {
            Region = region;
            City = city;
        }

        public string Region { get; }
        public string City { get; }
    }
}
