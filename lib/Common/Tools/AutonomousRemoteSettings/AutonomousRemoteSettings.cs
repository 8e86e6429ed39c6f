using System;
using System.IO;
using System.Net.Http;
using Common.Services;

namespace Common.Tools.AutonomousRemoteSettings
{
    /// <summary>
    /// Settings a server gives, kept in a file for the times it can't be reached.
    /// </summary>
    public interface IAutonomousRemoteSettings
    {
        /// <summary>
        /// Null when neither the server nor the file has them.
        /// </summary>
        string Settings { get; }
    }

    public abstract class AutonomousRemoteSettings : IAutonomousRemoteSettings
    {
        private readonly string _cacheFile;
        private readonly Lazy<string> _settings;

        protected AutonomousRemoteSettings(string cacheFile)
        {
            _cacheFile = cacheFile;
            _settings = new Lazy<string>(Read);
        }

        public string Settings => _settings.Value;

        /// <summary>
        /// The settings as the server gives them now; null or an exception when it can't.
        /// </summary>
        protected abstract string Fetch();

        private string Read()
        {
            try
            {
                var settings = Fetch();
                if (!string.IsNullOrEmpty(settings))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_cacheFile));
                    File.WriteAllText(_cacheFile, settings);
                    return settings;
                }
            }
            catch (Exception)
            {
                // The server can't be reached: the kept settings serve.
            }
            return File.Exists(_cacheFile) ? File.ReadAllText(_cacheFile) : null;
        }
    }

    /// <summary>
    /// The packs' prices: the JSON at the prices address.
    /// </summary>
    public class PackPricesAutonomousRemoteSettings : AutonomousRemoteSettings
    {
        private readonly IPricesUrlProvider _pricesUrlProvider;
        private readonly HttpMessageHandler _handler;

        public PackPricesAutonomousRemoteSettings(IPricesUrlProvider pricesUrlProvider, string cacheFile, HttpMessageHandler handler = null)
            : base(cacheFile)
        {
            _pricesUrlProvider = pricesUrlProvider;
            _handler = handler ?? new HttpClientHandler();
        }

        protected override string Fetch()
        {
            using (var client = new HttpClient(_handler, false) { Timeout = TimeSpan.FromSeconds(10) })
            {
                return client.GetStringAsync(_pricesUrlProvider.GetPricesUrl()).Result;
            }
        }
    }

    /// <summary>
    /// The user's country, as its getter tells it.
    /// </summary>
    public class GeoIpAutonomousRemoteSettings : AutonomousRemoteSettings
    {
        private readonly Func<string> _getCountry;

        public GeoIpAutonomousRemoteSettings(Func<string> getCountry, string cacheFile)
            : base(cacheFile)
        {
            _getCountry = getCountry;
        }

        protected override string Fetch() => _getCountry();
    }
}
