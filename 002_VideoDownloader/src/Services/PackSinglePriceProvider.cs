/*
 * Gives the discounted and full prices of one pack, accepting only the super-sale pack, taken from
 * the locally stored country prices and falling back to 9 and 57 when they are missing or zero.
 */
using System;
using Common.Services;
using VideoDownloader.Models.DaoLayer;
using VideoDownloader.Models.Packs;

namespace VideoDownloader.Services
{
    public class PackSinglePriceProvider : IPackSinglePriceProvider
    {
        private readonly PackSinglePrice _singlePackPrice;
        private const double DefaultPriceWithDiscount = 9;
        private const double DefaultPriceWithoutDiscount = 57;

        public PackSinglePriceProvider(Packs pack, ILocalPackPricesProvider<CountryPackPrices> localPackPricesProvider)
        {
            // Any other pack throws NotSupportedException, so a constructed provider always holds
            // a non-null price.
            if (pack == Packs.SuperSale)
            {
                var superSalePrice = localPackPricesProvider.GetLocalPackPrices().SuperSale;
                
                // A missing super-sale entry is replaced by an object holding the two default
                // prices.
                if(superSalePrice == null)
                {
                    superSalePrice = new PackSinglePrice
                    {
                        PriceWithDiscount = DefaultPriceWithDiscount,
                        PriceWithoutDiscount = DefaultPriceWithoutDiscount
                    };
                }

                _singlePackPrice = superSalePrice;

                return;
            }

            throw new NotSupportedException("This pack isn't supported");
        }

        public double GetPriceWithDiscount()
        {
            // Zero counts as unset: a stored discounted price of 0 returns 9, while a stored 4.99
            // is returned as is.
            if (_singlePackPrice.PriceWithDiscount != 0)
                return _singlePackPrice.PriceWithDiscount;

            return DefaultPriceWithDiscount;
        }

        public double GetPriceWithoutDiscount()
        {
            // The same zero check applies here, so a stored full price of 0 returns 57.
            if (_singlePackPrice.PriceWithoutDiscount != 0)
                return _singlePackPrice.PriceWithoutDiscount;

            return DefaultPriceWithoutDiscount;
        }
    }
}
