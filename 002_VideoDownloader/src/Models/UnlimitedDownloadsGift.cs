/*
 * Keeps the downloads gift as a flag in the options object: Obtain sets it and IsObtained reads it
 * back, so all the state lives in the options.
 */
using RalsaBex;
using Monetization.Model;

namespace VideoDownloader.Models
{
    public class UnlimitedDownloadsGift : IGift
    {
        private readonly IOptions _options;

        public UnlimitedDownloadsGift(IOptions options)
        {
            _options = options;
        }

        public void Obtain()
        {
            _options.DownloadsGiftObtained = true;
        }

        public bool IsObtained
        {
            get { return _options.DownloadsGiftObtained; }
        }
    }
}
