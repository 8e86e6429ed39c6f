/*
 * Turns a product and price into a checkout link and reports the opened checkout to the payment
 * server; PaymentSystem also opens the link. PayPal links come back from the payment server over
 * HTTP, while card links are built locally by ContextualCommerceLink against a store address from
 * an IUriProvider. WebPaymentAnalyticsSender merges the builder's payment parameters with the
 * product fields and posts them without waiting. The IWebPayment classes return the link instead
 * of opening it, and send the analytics on each call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using Analytics;
using Common.Monetization;
using Common.Tools;
using Monetization.Payments.DefaultPaymentUriProviders;

namespace Monetization.Payments
{
    /// <summary>
    /// Tells the payment server that a checkout link was opened, with the user's payment
    /// parameters.
    /// </summary>
    public interface IWebPaymentAnalyticsSender
    {
        void SendPaymentOpened(string productId, decimal amount, string currency, string paymentSystem);
    }

    public class WebPaymentAnalyticsSender : IWebPaymentAnalyticsSender
    {
        private readonly HttpClient _httpClient;
        private readonly IExtendablePaymentParametersBuilder _parametersBuilder;
        private readonly IEnvironmentProvider _environmentProvider;

        public WebPaymentAnalyticsSender(HttpClient httpClient, IExtendablePaymentParametersBuilder parametersBuilder, IEnvironmentProvider environmentProvider)
        {
            _httpClient = httpClient;
            _parametersBuilder = parametersBuilder;
            _environmentProvider = environmentProvider;
        }

        /// <summary>
        /// Posted in the background; a failure is dropped.
        /// </summary>
        public void SendPaymentOpened(string productId, decimal amount, string currency, string paymentSystem)
        {
            // Copies the built parameters, then sets the four payment fields by indexer, so they
            // overwrite any builder parameter of the same name. Build runs afresh on each send and
            // picks up split tests appended since the last one.
            var form = new Dictionary<string, string>(_parametersBuilder.Build())
            {
                ["product"] = productId,
                ["amount"] = amount.ToString(CultureInfo.InvariantCulture),
                ["currency"] = currency,
                ["system"] = paymentSystem
            };
            // The post is not awaited. The continuation reads task.Exception only so that a failed
            // post counts as observed, and its result is dropped.
            _httpClient.PostAsync(PaymentServer.Url(_environmentProvider, "analytics"), new FormUrlEncodedContent(form))
                .ContinueWith(task => task.Exception);
        }
    }

    /// <summary>
    /// Makes the checkout link of a product at a price.
    /// </summary>
    public interface ILinkGenerator
    {
        string GenerateLink(string productId, decimal price, string currency);
    }

    /// <summary>
    /// The PayPal checkout link the payment server makes for a product, in the user's language.
    /// </summary>
    public class PayPalLinkGenerator : ILinkGenerator
    {
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly HttpClient _httpClient;
        private readonly string _cultureName;

        public PayPalLinkGenerator(IEnvironmentProvider environmentProvider, IAnalytics analytics, HttpClient httpClient, string cultureName)
        {
            _environmentProvider = environmentProvider;
            _httpClient = httpClient;
            _cultureName = cultureName;
        }

        public string GenerateLink(string productId, decimal price, string currency)
        {
            // The price is written with the invariant culture, so 19.99m gives amount=19.99 in any
            // locale. Product id and culture name are escaped, and a null culture name becomes an
            // empty lc value.
            var url = PaymentServer.Url(_environmentProvider, "paypal") + "?product=" + Uri.EscapeDataString(productId)
                      + "&amount=" + price.ToString(CultureInfo.InvariantCulture) + "&currency=" + currency
                      + "&lc=" + Uri.EscapeDataString(_cultureName ?? string.Empty);
            // Blocks until the answer arrives; the body, trimmed of surrounding whitespace such as
            // a trailing newline, is the link. An HTTP failure surfaces as an AggregateException
            // from Result.
            return _httpClient.GetStringAsync(url).Result.Trim();
        }
    }

    /// <summary>
    /// The card checkout link of a product in the store, for the user's country.
    /// </summary>
    public class FvdFastSpringContextualCommerceLinkGenerator : ILinkGenerator
    {
        private readonly string _country;
        private readonly IUriProvider _storeUriProvider;

        public FvdFastSpringContextualCommerceLinkGenerator(string country, IWebPaymentAnalyticsSender webPaymentAnalyticsSender, IEnvironmentProvider environmentProvider)
        {
            _country = country;
            _storeUriProvider = new DirectContextualCommerceUriProvider(environmentProvider);
        }

        public string GenerateLink(string productId, decimal price, string currency)
        {
            // A discount of zero keeps Create from appending a discount parameter.
            return ContextualCommerceLink.Create(_storeUriProvider, productId, price, currency, _country, 0);
        }
    }

    internal static class ContextualCommerceLink
    {
        public static string Create(IUriProvider storeUriProvider, string productPath, decimal price, string currency, string country, int discount)
        {
            var link = new StringBuilder(new Uri(storeUriProvider.GetUri(), productPath).AbsoluteUri);
            // Invariant formatting keeps the decimal point, so 29.95m and USD give
            // ?price=29.95&currency=USD even under a culture that writes decimals with a comma.
            link.AppendFormat(CultureInfo.InvariantCulture, "?price={0}&currency={1}", price, currency);
            // A null or empty country, and a discount of zero or less, leave their parameters out.
            // Country DE with discount 10 appends &country=DE&discount=10.
            if (!string.IsNullOrEmpty(country)) link.Append("&country=" + country);
            if (discount > 0) link.Append("&discount=" + discount);
            return link.ToString();
        }
    }

    /// <summary>
    /// A payment system: it makes the checkout link, tells the payment server and opens the link.
    /// </summary>
    public abstract class PaymentSystem
    {
        private readonly IExecutor _executor;
        private readonly IUrlOpener _urlOpener;
        private readonly ILinkGenerator _linkGenerator;
        private readonly IWebPaymentAnalyticsSender _sender;
        private readonly string _name;

        protected PaymentSystem(string name, IExecutor executor, IUrlOpener urlOpener, ILinkGenerator linkGenerator, IWebPaymentAnalyticsSender sender)
        {
            _name = name;
            _executor = executor;
            _urlOpener = urlOpener;
            _linkGenerator = linkGenerator;
            _sender = sender;
        }

        public void Pay(string productId, decimal price, string currency)
        {
            // The executor decides where and when these steps run. Inside them the order matters:
            // the link is made first, so if making it throws, neither the report nor the browser
            // is reached.
            _executor.Execute(() =>
            {
                var link = _linkGenerator.GenerateLink(productId, price, currency);
                _sender.SendPaymentOpened(productId, price, currency, _name);
                // new Uri throws on a link that is not an absolute address, and by then the opened
                // checkout has already been reported.
                _urlOpener.Open(new Uri(link));
            });
        }
    }

    public class PayPalSystem : PaymentSystem
    {
        public PayPalSystem(IExecutor executor, IUrlOpener urlOpener, ILinkGenerator linkGenerator, IWebPaymentAnalyticsSender sender)
            : base("paypal", executor, urlOpener, linkGenerator, sender)
        {
        }
    }

    public class FastSpringSystem : PaymentSystem
    {
        public FastSpringSystem(IExecutor executor, IUrlOpener urlOpener, ILinkGenerator linkGenerator, IWebPaymentAnalyticsSender sender)
            : base("card", executor, urlOpener, linkGenerator, sender)
        {
        }
    }

    /// <summary>
    /// A PayPal payment whose link the payment server makes; the default link when it can't.
    /// </summary>
    public class ServerSuppliedPayPalPayment : IWebPayment
    {
        private readonly string _productId;
        private readonly decimal _amount;
        private readonly IWebPaymentAnalyticsSender _sender;
        private readonly string _currency;
        private readonly IUriProvider _defaultUriProvider;
        private readonly PayPalLinkGenerator _linkGenerator;

        public ServerSuppliedPayPalPayment(string productId, decimal amount, string cultureName, IWebPaymentAnalyticsSender sender,
            IEnvironmentProvider environmentProvider, IAnalytics analytics, HttpClient httpClient, string currency, IUriProvider defaultUriProvider)
        {
            _productId = productId;
            _amount = amount;
            _sender = sender;
            _currency = currency;
            _defaultUriProvider = defaultUriProvider;
            _linkGenerator = new PayPalLinkGenerator(environmentProvider, analytics, httpClient, cultureName);
        }

        public string GenerateLink()
        {
            string link;
            try
            {
                // Any exception from the server request, including the AggregateException from a
                // failed HTTP call, falls back to the default address.
                link = _linkGenerator.GenerateLink(_productId, _amount, _currency);
            }
            catch (Exception)
            {
                link = _defaultUriProvider.GetUri().AbsoluteUri;
            }
            // Reported whichever link is returned, with paypal as the system name, the same name
            // PayPalSystem uses.
            _sender.SendPaymentOpened(_productId, _amount, _currency, "paypal");
            return link;
        }
    }

    /// <summary>
    /// A card payment straight in the store, at a price for the user's country.
    /// </summary>
    public class DirectContextualCommercePayment : IWebPayment
    {
        private readonly IWebPaymentAnalyticsSender _sender;
        private readonly decimal _amount;
        private readonly IUriProvider _storeUriProvider;
        private readonly string _productPath;
        private readonly string _country;
        private readonly int _discount;

        public DirectContextualCommercePayment(IWebPaymentAnalyticsSender sender, decimal amount, IUriProvider storeUriProvider,
            string productPath, string country, int discount)
        {
            _sender = sender;
            _amount = amount;
            _storeUriProvider = storeUriProvider;
            _productPath = productPath;
            _country = country;
            _discount = discount;
        }

        public string GenerateLink()
        {
            // The currency is fixed at USD for both the report and the link, and the report is
            // sent before the link is built.
            _sender.SendPaymentOpened(_productPath, _amount, "USD", "card");
            // Unlike the generator, this passes its own discount, so a positive discount appears
            // in the link.
            return ContextualCommerceLink.Create(_storeUriProvider, _productPath, _amount, "USD", _country, _discount);
        }
    }
}
