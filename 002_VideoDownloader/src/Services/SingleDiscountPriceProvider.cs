/*
 * Provides the single-discount prices by asking the price extractor for named values.
 */
using Monetization.Payments;
using Monetization.Payments.PriceProvidersInterfaces;

namespace VideoDownloader.Services
{
    public class SingleDiscountPriceProvider : ISingleDiscountPriceProvider
    {
        /// <summary>
        /// These constants are passed alongside each key when querying the extractor.
        /// </summary>
        private const decimal DefaultPriceWithDiscount = 9;
        private const decimal DefaultPriceWithoutDiscount = 57;

        private readonly IPriceExtractor _priceExtractor;

        public SingleDiscountPriceProvider(IPriceExtractor priceExtractor)
        {
            _priceExtractor = priceExtractor;
        }

        public decimal GetPriceWithDiscount()
        {
            // Each method queries by a fixed key name and passes its matching default constant.
            return _priceExtractor.GetValue("PriceWithDiscount", DefaultPriceWithDiscount);
        }

        public decimal GetPriceWithoutDiscount()
        {
            return _priceExtractor.GetValue("PriceWithoutDiscount", DefaultPriceWithoutDiscount);
        }
    }
}
