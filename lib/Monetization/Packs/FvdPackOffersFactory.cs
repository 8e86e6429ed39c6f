using System.Collections.Generic;
using Monetization.Payments.PriceProvidersInterfaces;
using Monetization.Services;

namespace Monetization.Packs
{
    /// <summary>
    /// A pack's offers: one year and unlimited, in the offer currency; the unlimited one at the
    /// discount price when a discount applies.
    /// </summary>
    public class FvdPackOffersFactory
    {
        private readonly OfferCurrencyProvider _currencyProvider;

        public FvdPackOffersFactory(OfferCurrencyProvider currencyProvider)
        {
            _currencyProvider = currencyProvider;
        }

        public List<PackOffer> CreateOffers(string packName, ISubscriptionPricesProvider prices, IDiscountPriceProvider discount)
        {
            var currency = _currencyProvider.GetCurrency();
            return new List<PackOffer>
            {
                new PackOffer(packName + "-oneyear", Resources.Monetization.OneYear, prices.GetLongPeriodPrice(), currency, false),
                new PackOffer(packName + "-unlimited", Resources.Monetization.Unlimited,
                    discount != null ? discount.GetDiscountPrice() : prices.GetUnlimitedPeriodPrice(), currency, true)
            };
        }
    }
}
