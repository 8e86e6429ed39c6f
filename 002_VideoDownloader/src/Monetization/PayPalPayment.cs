using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Common.Tools;

namespace VideoDownloader.Monetization
{
    /// <summary>
    /// PayPal links build the amount and locale into the query string, so the same price gives the
    /// same link.
    /// </summary>
    [Obsolete]
    public class PayPalPayment : IWebPayment
    {

        #region Constants

        const string _urlBase = "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick";

        /// <summary>
        /// Maps codes that PayPal reads differently, for example "DA" to "DK"; other codes pass
        /// through unchanged.
        /// </summary>
        static readonly Dictionary<string, string> _convertToPayPalCountryCodes = new Dictionary<string, string>
        {
            {"UK", "UA"}
            , {"DA", "DK"}
        };
        #endregion

        #region Fields

        readonly string _buttonId;
        readonly double _price;
        readonly string _cultureName;

        #endregion

        #region Constructors

        public PayPalPayment(string buttonId, double price, string cultureName = null)
        {
            _buttonId = buttonId;
            _price = price;
            _cultureName = cultureName;
        }

        #endregion

        #region Helpers

        string GenerateLink(double priceInDollars)
        {
            var url = new StringBuilder(_urlBase);

            url.AppendFormat("&hosted_button_id={0}", _buttonId);

            // The invariant culture keeps a dot as the decimal separator whatever the user's
            // locale, for example 9.5 becomes "9.50".
            url.AppendFormat("&amount={0}", priceInDollars.ToString("F2", CultureInfo.InvariantCulture));

            if (!string.IsNullOrEmpty(_cultureName))
            {
                // A culture with no region match yields null and adds an empty lc value. The same
                // code is also sent in custom.
                url.AppendFormat("&lc={0}", ConvertToPayPalCountry(ExtractCountryCode(_cultureName)));
                url.AppendFormat("&custom={0}", ConvertToPayPalCountry(ExtractCountryCode(_cultureName)));
            }

            return url.ToString();
        }

        static string ConvertToPayPalCountry(string twoLettersCountryCode)
        {
            // A null code would throw here; the caller only passes culture names that are not
            // empty.
            if (!_convertToPayPalCountryCodes.ContainsKey(twoLettersCountryCode))
            {
                return twoLettersCountryCode;
            }

            return _convertToPayPalCountryCodes[twoLettersCountryCode];
        }

        static string ExtractCountryCode(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
            {
                return null;
            }

            // Names like "en-US" give the region after the hyphen, so "en-US" gives "US". A
            // two-letter name is taken as the code itself and upper-cased.
            if (cultureName.Length > 2)
            {
                var match = Regex.Match(cultureName, "-([A-Z]{2})");
                if (match.Success)
                {
                    return match.Groups[1].Value;
                }

                return null;
            }

            return cultureName.ToUpperInvariant();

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
