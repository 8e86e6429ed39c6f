/*
 * Holds one user-behaviour record and serialises it as a JSON array with a single element.
 */
using Newtonsoft.Json;

namespace Analytics.UserBehaviour
{
    internal class UserBehaviourEvent
    {
        public string UserId { get; }
        public string SessionId { get; }
        public string EventName { get; }
        public string EventLabel { get; }
        public string UserCountry { get; }

        /// <summary>
        /// Passes string.Empty rather than null as the label, so the label serialises as "" instead
        /// of null.
        /// </summary>
        public UserBehaviourEvent(string userId, string sessionId, string eventName, string userCountry)
            : this(userId, sessionId, eventName, string.Empty, userCountry)
        {
        }

        public UserBehaviourEvent(
            string userId,
            string sessionId,
            string eventName,
            string eventLabel,
            string userCountry)
        {
            UserId = userId;
            SessionId = sessionId;
            EventName = eventName;
            EventLabel = eventLabel;
            UserCountry = userCountry;
        }

        public string ToJson()
        {
            // Wraps the record in a one-element array, so the output looks like
            // [{"UserId":...,"EventLabel":"",...}]. Null values are written as null rather than
            // dropped, and the property names are the C# names.
            return JsonConvert.SerializeObject(new[] { this }, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Include });
        }
    }
}
