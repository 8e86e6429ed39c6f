/*
 * Optional JSON pair of discounted and undiscounted prices; a missing field stays at zero after
 * deserialization.
 */
using Newtonsoft.Json;

namespace VideoDownloader.Models.DaoLayer
{
    [JsonObject]
    public class PackSinglePrice
    {
        [JsonProperty(Required = Required.Default)]
        public double PriceWithDiscount { get; set; }

        [JsonProperty(Required = Required.Default)]
        public double PriceWithoutDiscount { get; set; }
    }
}
