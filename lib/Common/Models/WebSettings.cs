using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Common.Models
{
    /// <summary>
    /// Settings kept on the web as one JSON object: each feature's name with its own object.
    /// </summary>
    public class WebSettings
    {
        public WebSettings(string json)
        {
            Settings = JObject.Parse(json).ToObject<Dictionary<string, JObject>>();
        }

        public IReadOnlyDictionary<string, JObject> Settings { get; }
    }
}
