using System;
using Common.Tools;

namespace Monetization.Payments.DefaultPaymentUriProviders
{
    public interface IUriProvider
    {
        Uri GetUri();
    }

    /// <summary>
    /// A fixed address.
    /// </summary>
    public class DefaultUriProvider : IUriProvider
    {
        private readonly Uri _uri;

        public DefaultUriProvider(Uri uri)
        {
            _uri = uri;
        }

        public Uri GetUri() => _uri;
    }

    /// <summary>
    /// The card checkout store of each environment, where a product is bought by its path.
    /// </summary>
    public class DirectContextualCommerceUriProvider : IUriProvider
    {
        private readonly IEnvironmentProvider _environmentProvider;

        public DirectContextualCommerceUriProvider(IEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
        }

        public Uri GetUri()
        {
            return new Uri(_environmentProvider.GetEnvironment() == ApplicationEnvironment.Production
                ? "https://store.vendor.example/"
                : "http://staging-store.vendor.example/");
        }
    }
}
