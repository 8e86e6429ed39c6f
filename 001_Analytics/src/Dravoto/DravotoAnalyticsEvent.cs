using Newtonsoft.Json;

namespace Analytics.Dravoto
{
    /// <summary>
    /// Object that can be serialized to Dravoto Analytics supported event.
    /// </summary>
    public class DravotoAnalyticsEvent
    {
        /// <summary>
        /// The JSON names below are what the backend expects; renaming them breaks ingestion.
        /// </summary>
        [JsonProperty("user_guid")]
        public string UserId { get; }

        [JsonProperty("event_type")]
        public string EventType { get; }

        /// <summary>
        /// Any object is serialized as nested JSON by Json.NET.
        /// </summary>
        [JsonProperty("event_description")]
        public object Description { get; }

        public DravotoAnalyticsEvent(string userId, string eventType, object description)
        {
            UserId = userId;
            EventType = eventType;
            Description = description;
        }

        /// <summary>
        /// Converts this instance to appropriate JSON.
        /// </summary>
        public string ToJson()
        {
            // Null members are left out of the JSON, unlike the user behaviour payload.
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
