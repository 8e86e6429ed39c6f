/*
 * Takes one pack's price record from the country prices loaded by the base class and serves its
 * prices. The one-year and unlimited prices are passed through functions the caller supplies. The
 * constructor loads LocalPacksPrices when it is null, and cleanupForTests clears it first to force
 * a reload. Only Premium is supported; other packs throw NotSupportedException.
 */
using Common.Services;
using Common.Tools.AutonomousRemoteSettings;
using RalsaBex;
using VideoDownloader.Models.DaoLayer;
using VideoDownloader.Models.Packs;
using VideoDownloader.Services;
using System;

namespace VideoDownloader.Services
{
    public class PackPricesProvider : BasePackPriceProvider<CountryPackPrices>, IPackPricesProvider, IDiscountPackProvider
    {
        private readonly Func<double, double> _getOneYearPrice;
        private readonly Func<double, double> _getUnlimitedPrice;
        private readonly PackPrice _packPrice;

        public PackPricesProvider(IAutonomousRemoteSettings pricesJsonSettings, Packs pack, string country, Func<double, double> getOneYearPrice,
            Func<double, double> getUnlimitedPrice, bool cleanupForTests = false)
            : base(pricesJsonSettings, country)
        {
            _getOneYearPrice = getOneYearPrice;
            _getUnlimitedPrice = getUnlimitedPrice;
            if (cleanupForTests)
            {
                LocalPacksPrices = null;
            }
            
            if (LocalPacksPrices == null)
            {
                InitCountryPacksPrices();
            }

            switch (pack)
            {
                case Packs.Premium:
                    _packPrice = LocalPacksPrices.Premium;
                    break;
                default:
                    throw new NotSupportedException("This pack isn't supported");
            }
        }

        public double GetUnlimitedPrice()
        {
            return _getUnlimitedPrice(_packPrice.Unlimited);
        }

        public double GetOneYearPrice()
        {
            return _getOneYearPrice(_packPrice.OneYear);
        }

        public double GetDiscountPrice()
        {
            // A zero DiscountPrice counts as unset and yields 2.99; any other value, such as 1.99,
            // is returned as is.
            return _packPrice.DiscountPrice != 0 ? _packPrice.DiscountPrice : 2.99;
        }

        public int GetDiscount()
        {
            // Same rule for the percentage: 0 gives 85.
            return _packPrice.Discount != 0 ? _packPrice.Discount : 85;
        }
    }
}
