/*
 * Holds one event hit's category, action and optional label, and yields them as Measurement
 * Protocol fields for a collector to send.
 */
using System.Collections.Generic;

namespace GAnalytics.Parameters.Events
{
    /// <summary>
    /// An event hit: category, action and, when given, label.
    /// </summary>
    public class EventHit : IParameter
    {
        private readonly string _category;
        private readonly string _action;
        private readonly string _label;

        public EventHit(string category, string action, string label = null)
        {
            _category = category;
            _action = action;
            _label = label;
        }

        public IEnumerable<KeyValuePair<string, string>> GetFields()
        {
            // The iterator is lazy, so fields are made only when enumerated, in the order t, ec,
            // ea. For example, category Downloads and action Start give t=event, ec=Downloads,
            // ea=Start.
            yield return new KeyValuePair<string, string>("t", "event");
            yield return new KeyValuePair<string, string>("ec", _category);
            yield return new KeyValuePair<string, string>("ea", _action);
            // Only a null label is left out; an empty string still yields an el field.
            if (_label != null)
            {
                yield return new KeyValuePair<string, string>("el", _label);
            }
        }
    }
}
