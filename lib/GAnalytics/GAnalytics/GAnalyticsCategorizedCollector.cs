/*
 * Sends event hits whose category is fixed when the collector is built, so callers name only the
 * action. Every hit goes through the wrapped collector, under that collector's own sending rules.
 */
using GAnalytics.Parameters.Events;

namespace GAnalytics.GAnalytics
{
    public interface IGAnalyticsCategorizedCollector
    {
        void SendEventHit(string action);
    }

    /// <summary>
    /// Sends event hits of one category through the collector given.
    /// </summary>
    public class GAnalyticsCategorizedCollector : IGAnalyticsCategorizedCollector
    {
        private readonly AnalyticsCollectorBase _collector;
        private readonly string _category;

        public GAnalyticsCategorizedCollector(AnalyticsCollectorBase collector, string category)
        {
            _collector = collector;
            _category = category;
        }

        public void SendEventHit(string action)
        {
            // No label is passed, so the hit carries ec and ea but no el.
            _collector.Send(new EventHit(_category, action));
        }
    }
}
