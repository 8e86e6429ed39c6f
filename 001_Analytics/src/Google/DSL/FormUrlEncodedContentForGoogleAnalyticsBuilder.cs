using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace Analytics.Google.DSL
{
    /// <summary>
    /// Implements fluent creating HttpContent for Google Analytics.
    /// </summary>
    internal class FormUrlEncodedContentForGoogleAnalyticsBuilder
    {
        /// <summary>
        /// Fields stay null until their setters are called, and null values still reach the form
        /// except the label.
        /// </summary>
        private string _trackingId;
        private string _clientId;
        private string _category;
        private string _action;
        private string _label;

        /// <summary>
        /// Sets event tracking id, like "UA-12345678-9"
        /// </summary>
        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithTrackingId(string trackingId)
        {
            _trackingId = trackingId;
            return this;
        }

        /// <summary>
        /// Sets anonymous randomly generated unique per-installation client id.
        /// </summary>
        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithClientId(string clientId)
        {
            _clientId = clientId;
            return this;
        }

        /// <summary>
        /// Sets text category for grouping events, up to 150 bytes.
        /// </summary>
        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithCategory(string category)
        {
            _category = TrimStringToFitUtf8BytesLength(category, 150);
            return this;
        }

        /// <summary>
        /// Sets text action for event, up to 500 bytes. 
        /// </summary>
        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithAction(string action)
        {
            _action = TrimStringToFitUtf8BytesLength(action, 500);
            return this;
        }

        /// <summary>
        /// Sets optional label, describes action a bit more. Up to 500 bytes. 
        /// </summary>
        public FormUrlEncodedContentForGoogleAnalyticsBuilder WithLabel(string label)
        {
            _label = TrimStringToFitUtf8BytesLength(label, 500);
            return this;
        }

        /// <summary>
        /// Drops trailing characters until the UTF-8 byte count, that of the posted form, fits;
        /// null and empty pass through unchanged.
        /// </summary>
        private string TrimStringToFitUtf8BytesLength(string source, int length)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }

            // An ASCII character counts as one byte, so a 600-character ASCII action is cut to its
            // first 500 characters; a non-ASCII one counts two to four.
            var characters = source.ToCharArray();
            var stringLength = characters.Length;
            // The loop recounts bytes on each pass, so the cost grows with the square of the
            // excess length.
            while (Encoding.UTF8.GetByteCount(characters, 0, stringLength) > length)
            {
                --stringLength;
            }

            return new String(characters, 0, stringLength);
        }

        /// <summary>
        /// Builds FormUrlEncodedContent from current parameters.
        /// </summary>
        public static implicit operator FormUrlEncodedContent(FormUrlEncodedContentForGoogleAnalyticsBuilder builder)
        {
            // Protocol fields: version 1, hit type event, then tracking id, client id, category
            // and action.
            var parameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string,string>("v", "1"), // API Version.
                new KeyValuePair<string,string>("t", "event"), // Sending event.
                new KeyValuePair<string,string>("tid", builder._trackingId), // GA tracking id (account).
                new KeyValuePair<string,string>("cid", builder._clientId), // Client id, anonymous random.
                new KeyValuePair<string,string>("ec", builder._category), // Event category.
                new KeyValuePair<string,string>("ea", builder._action), // Event action.
            };

            // The label is checked for null only, so an empty label is still sent as "el=".
            if (builder._label != null)
            {
                parameters.Add(new KeyValuePair<string, string>("el", builder._label)); // Event label.
            }

            return new FormUrlEncodedContent(parameters);
        }
    }
}
