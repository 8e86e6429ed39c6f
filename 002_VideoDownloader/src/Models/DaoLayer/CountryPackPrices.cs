/*
 * JSON shape of per-country prices: deserialization fails without Premium, while a missing
 * SuperSale stays null.
 */
using Newtonsoft.Json;

namespace VideoDownloader.Models.DaoLayer
{
    public class CountryPackPrices
    {
        [JsonProperty(Required = Required.Always)]
        public PackPrice Premium { get; set; }

        [JsonProperty(Required = Required.Default)]
        public PackSinglePrice SuperSale { get; set; }
    }
}
