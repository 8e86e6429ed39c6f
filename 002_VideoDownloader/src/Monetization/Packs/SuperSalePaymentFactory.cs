/*
 * Builds the payment options for a sale pack. PayPal payments pass straight through to a wrapped
 * factory. Card web payments come from one direct payment object, which the constructor creates
 * from the given amount, URI provider, country and analytics sender. Every card request returns
 * that same instance.
 */
using Monetization.Payments.DefaultPaymentUriProviders;
using Monetization.Payments;
using Common.Monetization;
using Common.Tools;

namespace VideoDownloader.Monetization.Packs
{
    public class SuperSalePaymentFactory : IPaymentFactory
    {
        private readonly IPaymentFactory _legacyPaymentFactory;
        private readonly DirectContextualCommercePayment _directContextualCommercePayment;

        public SuperSalePaymentFactory(IPaymentFactory legacyPaymentFactory,
                                         IWebPaymentAnalyticsSender webPaymentAnalyticsSender,
                                         decimal paymentAmount,
                                         IUriProvider uriProvider,
                                         string country)
        {
            _legacyPaymentFactory = legacyPaymentFactory;

            // This object is created once and shared by all GetCardWebPayment calls, so any state
            // it holds carries over between them.
            _directContextualCommercePayment = new DirectContextualCommercePayment(webPaymentAnalyticsSender,
                                                                                   paymentAmount,
                                                                                   uriProvider,
                                                                                   "dortetrasupersale",
                                                                                   country,
                                                                                   0);
        }

        /// <summary>
        /// Delegated unchanged to the wrapped factory.
        /// </summary>
        public IWebPayment GetPayPalPayment() => _legacyPaymentFactory.GetPayPalPayment();

        public IWebPayment GetCardWebPayment() =>  _directContextualCommercePayment;
    }
}
