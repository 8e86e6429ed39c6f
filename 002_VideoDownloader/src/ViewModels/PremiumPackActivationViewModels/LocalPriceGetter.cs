/*
 * Holds a price given at construction that callers may overwrite, with no loading.
 */
namespace VideoDownloader.ViewModels.PremiumPackActivationViewModels
{
    public class LocalPriceGetter : IPriceGetter
    {
        public LocalPriceGetter(double defaultPrice)
        {
            Price = defaultPrice;
        }

        public double Price { get; set; }
    }
}
