/*
 * Builds the URL of the pack prices service, choosing host, scheme and port by whether the
 * environment is production.
 */
using System;
using Common.Services;
using Common.Tools;

namespace VideoDownloader.Services
{
    public class PricesUrlProvider : IPricesUrlProvider
    {
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly string _urlHost;

        private bool IsProduction()
        {
            return _environmentProvider.GetEnvironment() == ApplicationEnvironment.Production;
        }

        public PricesUrlProvider(IEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
            // The host is chosen once here, while scheme and port are decided again on each
            // GetPricesUrl call.
            _urlHost = IsProduction() ? @"appsettings.vendor.example" : @"staging-appsettings.vendor.example";
        }

        public string GetPricesUrl()
        {
            // Production uses https on 443, otherwise http on 80. These are the default ports, so
            // AbsoluteUri leaves them out; the path and apiversion query are the same either way.
            var uriBuilder = new UriBuilder(
                IsProduction() ? "https" : "http",
                _urlHost,
                IsProduction() ? 443 : 80,
                @"fvd/packprices.php")
            {
                Query = @"apiversion=v2"
            };
            return uriBuilder.Uri.AbsoluteUri;
        }
    }
}
