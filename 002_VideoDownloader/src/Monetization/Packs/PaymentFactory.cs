/*
 * Builds the two web payment options for a pack, a PayPal payment and a FastSpring one-step card
 * payment, from values fixed at construction. Both charge the same price in USD, and each call
 * returns a new payment object.
 */
using System;
using Analytics;
using Common.Tools;
using Monetization.Payments;
using Monetization.Payments.DefaultPaymentUriProviders;
using IPaymentFactory = Common.Monetization.IPaymentFactory;
using HttpClient = System.Net.Http.HttpClient;

namespace VideoDownloader.Monetization.Packs
{
    public class PaymentFactory : IPaymentFactory
    {
        private readonly string _productId;
        private readonly string _fastSpringUrlEnd;
        private readonly decimal _price;
        private readonly string _userGuid;
        private readonly IWebPaymentAnalyticsSender _webPaymentAnalyticsSender;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly IAnalytics _analytics;
        private readonly HttpClient _httpClient;
        private readonly string _cultureName;
        /// <summary>
        /// A fixed PayPal URI, wrapped in a DefaultUriProvider and handed to the PayPal payment; it
        /// is not built from the constructor's price or product id.
        /// </summary>
        private const string PaypalDefaultUriString = "https://www.paypal.com/cgi-bin/webscr?cmd=_xclick&business=paypal%40payments.example&item_name=Dravoto+Video+Downloader+Premium+Pack+Unlimited&amount=19&lc=US&no_shipping=1&currency_code=USD";

        public PaymentFactory(string productId, string fastSpringUrlEnd, decimal price, string userGuid, IWebPaymentAnalyticsSender webPaymentAnalyticsSender,
            IEnvironmentProvider environmentProvider, IAnalytics analytics, HttpClient httpClient, string cultureName)
        {
            _productId = productId;
            _fastSpringUrlEnd = fastSpringUrlEnd;
            _price = price;
            _userGuid = userGuid;
            _webPaymentAnalyticsSender = webPaymentAnalyticsSender;
            _environmentProvider = environmentProvider;
            _analytics = analytics;
            _httpClient = httpClient;
            _cultureName = cultureName;
        }

        public IWebPayment GetPayPalPayment()
        {
            var paypalUriProvider = new DefaultUriProvider(new Uri(PaypalDefaultUriString));
            // The PayPal payment receives the product id, price, culture name, analytics senders
            // and the shared HttpClient, with the currency fixed to USD.
            var payPalPayment = new ServerSuppliedPayPalPayment(_productId, _price, _cultureName, _webPaymentAnalyticsSender, 
                _environmentProvider, _analytics, _httpClient, "USD", paypalUriProvider);
            return payPalPayment;
        }

        public IWebPayment GetCardWebPayment()
        {
            // The card payment uses only the URL ending, price and user GUID, along with the
            // analytics sender; the product id, culture name and HttpClient play no part here.
            var oneStepPayment = FastSpringPayment.CreateOneStepPayment(_fastSpringUrlEnd, _webPaymentAnalyticsSender, _price, _userGuid, "USD");
            return oneStepPayment;
        }
    }
}
