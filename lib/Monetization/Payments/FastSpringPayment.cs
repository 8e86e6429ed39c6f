/*
 * Builds a checkout link for the store by joining a fixed base URL and a caller-supplied tail,
 * then adding the price in cents and the user GUID as query parameters. Instances come only from
 * the static factory, which fixes the base URL. The public GenerateLink reports a payment-opened
 * event to the analytics sender before building the link, so each link request is recorded.
 */
using System;
using System.Text;
using Common.Tools;

namespace Monetization.Payments
{
    public class FastSpringPayment : IWebPayment
    {
        #region Constants

        #region One step

        const string OneStepUrlBase = "https://sites.fastspring.com/obsania/checkout/";

        #endregion

        #endregion

        #region Fields

        readonly decimal _price;
        readonly string _url;
        readonly IWebPaymentAnalyticsSender _sender;
        readonly string _userGuid;
        readonly string _currency;

        #endregion

        #region Constructors

        public static FastSpringPayment CreateOneStepPayment(string urlEnd, IWebPaymentAnalyticsSender sender, decimal price, string userGuid, string currency)
        {
            return new FastSpringPayment(OneStepUrlBase, urlEnd, sender, price, userGuid, currency);
        }

        FastSpringPayment(string urlBase, string urlEnd, IWebPaymentAnalyticsSender sender, decimal price, string userGuid, string currency)
        {
            _price = price;
            // The tail is appended with no separator, so it continues straight after the base
            // URL's trailing slash.
            _url = urlBase + urlEnd;
            _sender = sender;
            _userGuid = userGuid;
            _currency = currency;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Rounds to whole cents: 19.995 becomes 20.00 under banker's rounding, which gives 2000.
        /// </summary>
        string GenerateLink(decimal priceInDollars)
        {
            // Convert.ToInt32 throws OverflowException once the cents value exceeds the int range.
            var priceInCents = Convert.ToInt32(Math.Round(priceInDollars, 2)*100);
            var sb = new StringBuilder(_url);
            // The price goes in as a tags parameter, so urlEnd must not already contain a query
            // string.
            sb.AppendFormat("?tags=total={0}", priceInCents);
            sb.AppendFormat("&referrer={0}", _userGuid);

            return sb.ToString();
        }

        #endregion

        #region IWebPayment Members

        public string GenerateLink()
        {
            // The analytics event gets the bare URL without the query parameters, and the method
            // is always "card".
            _sender.SendPaymentOpened(_url, _price, _currency, "card");
            return GenerateLink(_price);
        }

        #endregion
    }
}
