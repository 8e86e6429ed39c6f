/*
 * Turns convert-with and open-with file events into JSON records stamped with the configured user
 * id, and posts them to the backend URL given at construction. Send returns true only for these
 * two event types, so Analytics can tell whether some sender took an event. Posting is
 * fire-and-forget, so a true result says the event was mapped, not that it was delivered.
 */
using System.Net.Http;
using Analytics.Events.FVC;

namespace Analytics.Dravoto
{
    /// <summary>
    /// Analytics implementation based on Dravoto backend.
    /// </summary>
    public class DravotoAnalyticsSender : IAnalyticsSender
    {
        public const string ProductionBackendUrl = "http://analytics.example/analytics_writer.php";
        public const string StagingBackendUrl = "http://staging-analytics.example/analytics_writer.php";

        private readonly HttpClient _httpClient;
        private readonly string _backendUrl;
        private readonly string _userId;

        public DravotoAnalyticsSender(HttpClient httpClient, string backendUrl, string userId)
        {
            _httpClient = httpClient;
            _backendUrl = backendUrl;
            _userId = userId;
        }

        public bool Send(IEvent @event)
        {
            switch (@event)
            {
                case ConvertWithFileEvent convertWithEvent:
                    SendDravotoAnalyticsEvent(new DravotoAnalyticsEvent(_userId, "convert_with", convertWithEvent.MediaDescription));
                    break;
                case OpenWithFileEvent openWithEvent:
                    SendDravotoAnalyticsEvent(new DravotoAnalyticsEvent(_userId, "open_with", openWithEvent.MediaDescription));
                    break;
                default:
                    // Any other event type starts no request and reports that this sender did not
                    // handle it.
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Asynchronously sends Dravoto analytics event.
        /// </summary>
        private void SendDravotoAnalyticsEvent(DravotoAnalyticsEvent @event)
        {
            var content = new StringContent(@event.ToJson());
            // PostAsync is not awaited, so Send returns while the request is still in flight, and
            // a failed post never reaches the caller.
            _httpClient.PostAsync(_backendUrl, content).ContinueWith((task) =>
            {
                return;
            }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
