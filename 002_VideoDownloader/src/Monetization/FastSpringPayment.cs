using System;
using System.Text;
using Common.Tools;

namespace VideoDownloader.Monetization
{
    public class FastSpringPayment : IWebPayment
    {
        #region Constants

        #region One step

        const string OneStepUrlBase = "https://sites.fastspring.com/obsania/checkout/";

        #endregion

        #endregion

        #region Fields

        readonly double _price;
        readonly string _url;

        #endregion

        #region Constructors

        public static FastSpringPayment CreateOneStepPayment(string urlEnd, double price)
        {
            return new FastSpringPayment(OneStepUrlBase, urlEnd, price);
        }

        FastSpringPayment(string urlBase, string urlEnd, double price)
        {
            _price = price;
            _url = urlBase + urlEnd;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Rounds to whole cents: 19.995 becomes 20.00 under banker's rounding, which gives 2000.
        /// </summary>
        string GenerateLink(double priceInDollars)
        {
            var priceInCents = Convert.ToInt32(Math.Round(Convert.ToDecimal(priceInDollars), 2)*100);
            var sb = new StringBuilder(_url);
            // The price goes in as a tags parameter, so urlEnd must not already contain a query
            // string.
            sb.AppendFormat("?tags=total={0}", priceInCents);

            return sb.ToString();
        }

        #endregion

        #region IWebPayment Members

        public string GenerateLink()
        {
            return GenerateLink(_price);
        }

        #endregion
    }
}
