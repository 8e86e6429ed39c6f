/*
 * JSON subscription prices: Short, Long and the Premium wrapper are required.
 */
using Newtonsoft.Json;

namespace VideoDownloader.Models.DaoLayer
{
    public class SubscriptionPackPrice
    {
        [JsonProperty(Required = Required.Always)]
        public double Short { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double Long { get; set; }

        /// <summary>
        /// Kept when JSON omits the field, so a payload with only Short and Long yields an
        /// Unlimited of 39.99.
        /// </summary>
        [JsonProperty(Required = Required.Default)]
        public double Unlimited { get; set; } = 39.99;
    }

    public class SubscriptionPackPrices {
        [JsonProperty(Required = Required.Always)] public SubscriptionPackPrice Premium { get; set; }
    }
}
