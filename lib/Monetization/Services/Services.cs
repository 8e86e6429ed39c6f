using System;
using System.Collections.Generic;
using System.Net.Http;
using Common.Services;
using Common.Tools;

namespace Monetization.Services
{
    /// <summary>
    /// The currency offers are shown in: euros in the euro area, dollars elsewhere.
    /// </summary>
    public class OfferCurrencyProvider
    {
        private static readonly HashSet<string> EuroCountries = new HashSet<string>
        {
            "AT", "BE", "CY", "DE", "EE", "ES", "FI", "FR", "GR", "HR", "IE", "IT", "LT", "LU", "LV", "MT", "NL", "PT", "SI", "SK"
        };

        private readonly string _country;

        public OfferCurrencyProvider(string country)
        {
            _country = country;
        }

        public string GetCurrency() => EuroCountries.Contains(_country ?? string.Empty) ? "EUR" : "USD";
    }

    /// <summary>
    /// The exit offer's price: the unlimited pack at a discount.
    /// </summary>
    public class ExitOfferPriceProvider
    {
        private const decimal DefaultPrice = 19.95M;

        public decimal GetPrice() => DefaultPrice;
    }

    /// <summary>
    /// Posts each key activation, with the program's short name, to the statistics server of the
    /// environment; a failure is dropped.
    /// </summary>
    public class KeyActivationStatisticsSender : IKeyActivationStatisticsSender
    {
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly string _applicationShortName;
        private readonly HttpClient _httpClient;

        public KeyActivationStatisticsSender(IEnvironmentProvider environmentProvider, string applicationShortName, HttpMessageHandler handler)
        {
            _environmentProvider = environmentProvider;
            _applicationShortName = applicationShortName;
            _httpClient = new HttpClient(handler, false);
        }

        public void Send(string licenseKey, bool activated)
        {
            var url = (_environmentProvider.GetEnvironment() == ApplicationEnvironment.Production
                          ? "https://statistics.vendor.example/"
                          : "http://staging-statistics.vendor.example/") + "keyactivation.php";
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["app"] = _applicationShortName,
                ["key"] = licenseKey,
                ["activated"] = activated.ToString()
            });
            _httpClient.PostAsync(url, form).ContinueWith(task => task.Exception);
        }
    }
}
