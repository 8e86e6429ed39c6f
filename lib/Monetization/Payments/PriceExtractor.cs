using Newtonsoft.Json.Linq;

namespace Monetization.Payments
{
    public interface IPriceExtractor
    {
        /// <summary>
        /// The value of a price key; the default when the prices don't name it.
        /// </summary>
        T GetValue<T>(string key, T defaultValue);
    }

    /// <summary>
    /// Reads one pack's prices for one country from the prices JSON, which names them by pack,
    /// then by country, with "Default" for the other countries:
    /// {"Premium": {"Default": {"ShortPeriod": 4.95}, "DE": {"ShortPeriod": 3.95}}}.
    /// </summary>
    public class LegacyPriceExtractor : IPriceExtractor
    {
        private readonly JObject _prices;

        public LegacyPriceExtractor(string pricesJson, string country, string packName)
        {
            var pack = string.IsNullOrEmpty(pricesJson) ? null : JObject.Parse(pricesJson)[packName] as JObject;
            _prices = (pack?[country ?? string.Empty] ?? pack?["Default"]) as JObject;
        }

        public T GetValue<T>(string key, T defaultValue)
        {
            var value = _prices?[key];
            return value == null ? defaultValue : value.ToObject<T>();
        }
    }
}
