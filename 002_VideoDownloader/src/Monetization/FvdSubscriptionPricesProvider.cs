/*
 * Supplies subscription and discount prices by asking an injected price extractor for a value
 * under a fixed key, handing it the matching default given to the constructor. The short, long and
 * unlimited prices, the discount price and the integer discount each have their own key and
 * default. The initial prices, period lengths and period units do not use the extractor; they are
 * fixed constants.
 */
using Monetization.Payments;
using Monetization.Payments.PriceProvidersInterfaces;

namespace VideoDownloader.Monetization
{
    public class FvdSubscriptionPricesProvider : ISubscriptionPricesProvider, IDiscountPriceProvider
    {
        /// <summary>
        /// These are the keys passed to the extractor, and each getter below pairs one key with one
        /// default field.
        /// </summary>
        private const string ShortPeriodPriceKey = "ShortPeriod";
        private const string LongPeriodPriceKey = "LongPeriod";
        private const string UnlimitedPeriodPriceKey = "UnlimitedPeriod";
        private const string Discount = "Discount";
        private const string DiscountPrice = "DiscountPrice";

        private readonly decimal _defaultShortPeriodPrice;
        private readonly decimal _defaultLongPeriodPrice;
        private readonly decimal _defaultUnlimitedPeriodPrice;
        private readonly decimal _defaultDiscountPrice;
        private readonly int _defaultDiscount;
        private readonly IPriceExtractor _priceExtractor;

        /// <summary>
        /// The discount price and the discount default to 0 when the caller leaves them out.
        /// </summary>
        public FvdSubscriptionPricesProvider(IPriceExtractor priceExtractor, decimal defaultShortPeriodPrice, decimal defaultLongPeriodPrice, decimal defaultUnlimitedPeriodPrice, decimal defaultDiscountPrice = 0, int defaultDiscount = 0)
        {
            _priceExtractor = priceExtractor;

            _defaultShortPeriodPrice = defaultShortPeriodPrice;
            _defaultLongPeriodPrice = defaultLongPeriodPrice;
            _defaultUnlimitedPeriodPrice = defaultUnlimitedPeriodPrice;
            _defaultDiscountPrice = defaultDiscountPrice;
            _defaultDiscount = defaultDiscount;
        }

        /// <summary>
        /// Initial prices and period lengths are 0 and the units are null, whatever the extractor
        /// holds.
        /// </summary>
        public decimal GetInitialShortPeriodPrice() => 0;
        public decimal GetShortPeriodPrice() => _priceExtractor.GetValue(ShortPeriodPriceKey, _defaultShortPeriodPrice);
        public int GetShortPeriodLength() => 0;
        public string GetShortPeriodUnit() => null;

        public decimal GetInitialLongPeriodPrice() => 0;
        public decimal GetLongPeriodPrice() => _priceExtractor.GetValue(LongPeriodPriceKey, _defaultLongPeriodPrice);
        public int GetLongPeriodLength() => 0;
        public string GetLongPeriodUnit() => null;

        public decimal GetUnlimitedPeriodPrice() => _priceExtractor.GetValue(UnlimitedPeriodPriceKey, _defaultUnlimitedPeriodPrice);

        public decimal GetDiscountPrice() => _priceExtractor.GetValue(DiscountPrice, _defaultDiscountPrice);
        /// <summary>
        /// The int default makes this lookup produce an integer rather than a decimal.
        /// </summary>
        public int GetDiscount() => _priceExtractor.GetValue(Discount, _defaultDiscount);
    }
}
