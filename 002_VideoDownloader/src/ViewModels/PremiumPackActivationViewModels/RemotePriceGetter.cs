/*
 * Exposes a price obtained from an IPackPriceLoader, stored as text and parsed again on each read.
 * The constructor subscribes to both loader events before starting the load. It unsubscribes after
 * the first result or error, so later events are ignored. With nothing stored or on an unparsable
 * value, Price reads as 0.99.
 */
using System;
using System.Globalization;
using RalsaBex;

namespace VideoDownloader.ViewModels.PremiumPackActivationViewModels
{
    public class RemotePriceGetter : IPriceGetter
    {
        private string _price;
        private IPackPriceLoader _priceLoader;

        public RemotePriceGetter(IPackPriceLoader priceLoader)
        {
            _priceLoader = priceLoader;
            _priceLoader.PriceLoaded += PriceLoaded;
            _priceLoader.ErrorOccured += ErrorOccuredWhenPriceLoading;
            _priceLoader.LoadPriceAsync();
        }

        public double Price
        {
            get
            {
                double discountedPrice;
                // Parses with the current culture, while PriceLoaded stores invariant text; a
                // failed parse leaves 0.
                double.TryParse(_price, out discountedPrice);
                if (discountedPrice < 0) discountedPrice = 0;

                // A loaded price of 4 reads as 4.99, and setting 4.99 reads back as 5.98.
                return discountedPrice + 0.99;
            }
            set { _price = value.ToString(CultureInfo.CurrentCulture); }
        }

        private void ErrorOccuredWhenPriceLoading(object sender, EventArgs eventArgs)
        {
            UnsubscribeFromPriceLoader();
        }

        private void PriceLoaded(object sender, PriceLoadedEventArgs e)
        {
            _price = e.Price.ToString(CultureInfo.InvariantCulture);
            UnsubscribeFromPriceLoader();
        }

        private void UnsubscribeFromPriceLoader()
        {
            _priceLoader.PriceLoaded -= PriceLoaded;
            _priceLoader.ErrorOccured -= ErrorOccuredWhenPriceLoading;
        }
    }
}
