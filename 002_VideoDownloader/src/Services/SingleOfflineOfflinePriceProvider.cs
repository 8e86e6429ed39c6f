/*
 * Holds one pack price given at construction and returns it unchanged on every request, with no
 * lookup or fallback.
 */
using Common.Services;

namespace VideoDownloader.Services
{
    public class SingleOfflineOfflinePriceProvider : ISingleOfflinePriceProvider
    {
        private readonly double _packPrice;

        public SingleOfflineOfflinePriceProvider(double packPrice)
        {
            _packPrice = packPrice;
        }

        public double GetPackPrice()
        {
            return _packPrice;
        }
    }
}
