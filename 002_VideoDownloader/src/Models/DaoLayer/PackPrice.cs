/*
 * JSON price set for one pack: Unlimited and OneYear must appear or deserialization fails, while
 * DiscountPrice, Discount and Trial fall back to zero when absent.
 */
using Newtonsoft.Json;

namespace VideoDownloader.Models.DaoLayer
{
    [JsonObject]
    public class PackPrice
    {
        [JsonProperty(Required = Required.Always)]
        public double Unlimited { get; set; }

        [JsonProperty(Required = Required.Always)]
        public double OneYear { get; set; }

        [JsonProperty(Required = Required.Default)]
        public double DiscountPrice { get; set; }

        [JsonProperty(Required = Required.Default)]
        public int Discount { get; set; }

        [JsonProperty(Required = Required.Default)]
        public double Trial { get; set; }
    }
}
