/*
 * Fetches an integer price from a URI with an HTTP GET on a background task and reports the
 * outcome through events. LoadPriceAsync starts Execute on the task pool. Execute calls LoadPrice,
 * which reads the whole response body as text and parses it as an int. It then raises PriceLoaded,
 * or raises ErrorOccured with the exception wrapped in ErrorEventArgs. Handlers run on the
 * background thread, and exceptions thrown by handlers are caught and traced rather than passed
 * on.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using RalsaBex;

namespace VideoDownloader.Monetization
{
    public class PackPriceLoader : IPackPriceLoader
    {
        #region FIELDS

        private readonly Uri _priceUri;
        private readonly int _timeout;

        #endregion //FIELDS


        #region CTORS

        public PackPriceLoader(Uri priceUri, int timeoutInSeconds = 5)
        {
            _priceUri = priceUri;
            // A zero or negative timeout falls back to 5 seconds, so 0 or -3 both become 5.
            _timeout = timeoutInSeconds > 0 ? timeoutInSeconds : 5;
        }

        #endregion //CTORS


        #region METHODS

        public void LoadPriceAsync()
        {
            // Returns at once; the task is not kept, so completion is seen only through the
            // events.
            Task.Factory.StartNew(Execute);
        }

        #endregion //METHODS

        #region EVENTS

        public event PriceLoadedEventHandler PriceLoaded;

        public event EventHandler ErrorOccured;

        #endregion //EVENTS


        #region PRIVATE

        private void Execute()
        {
            try
            {
                var price = LoadPrice();
                // OnPriceLoaded catches its own exceptions, so this catch only receives failures
                // from LoadPrice.
                OnPriceLoaded(price);
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
        }

        private int LoadPrice()
        {
            var fvdPriceRequest = (HttpWebRequest) WebRequest.Create(_priceUri);
            fvdPriceRequest.Method = "GET";

            // Seconds become milliseconds (5 gives 5000), and the same limit applies to the
            // response and to each stream read.
            fvdPriceRequest.Timeout = _timeout * 1000;
            fvdPriceRequest.ReadWriteTimeout = _timeout * 1000;

            string priceString;
            using (var resp = (HttpWebResponse) fvdPriceRequest.GetResponse())
            using (var sr = new StreamReader(resp.GetResponseStream()))
            {
                priceString = sr.ReadToEnd();
            }

            // A body that is not an integer throws here, and Execute reports that through
            // ErrorOccured.
            return int.Parse(priceString);
        }

        private void OnErrorOccured(Exception exception)
        {
            try
            {
                if (ErrorOccured != null)
                    ErrorOccured(this, new ErrorEventArgs(exception));
            }
            catch
            {
                Trace.WriteLine("Failed to raise 'ErrorOccured' events");
            }
        }

        private void OnPriceLoaded(int loadedPrice)
        {
            try
            {
                if (PriceLoaded != null)
                    PriceLoaded(this, new PriceLoadedEventArgs(loadedPrice));
            }
            catch
            {
                Trace.WriteLine("Failed to raise 'PriceLoaded' events");
            }
        }

        #endregion //PRIVATE
    }
}
