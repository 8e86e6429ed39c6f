/*
 * Reports a few user-journey events to a fixed user-behaviour backend as JSON: app open, the
 * custom-watermark popup, the purchase form opened from that popup, and the four gold-pack price
 * clicks. Each record is stamped with the user id, session id and country given at construction.
 * Send returns false for any other event so Analytics can tell it was not handled. Posting is
 * fire-and-forget.
 */
using System.Net.Http;
using Analytics.Events.FVC;

namespace Analytics.UserBehaviour
{
    public class UserBehaviourAnalyticsSender : IAnalyticsSender
    {
        /// <summary>
        /// The endpoint is fixed here, unlike DravotoAnalyticsSender, which takes its URL from the
        /// constructor.
        /// </summary>
        private const string AnalyticsBackendUrl = "http://staging-analytic-users.example/events_receiver.php";
        private readonly HttpClient _httpClient;
        private readonly string _userId;
        private readonly string _sessionId;
        private readonly string _userCountry;

        public UserBehaviourAnalyticsSender(HttpClient httpClient, string userId, string sessionId, string userCountry)
        {
            _httpClient = httpClient;
            _userId = userId;
            _sessionId = sessionId;
            _userCountry = userCountry;
        }

        public bool Send(IEvent @event)
        {
            switch (@event)
            {
                case FvcOpenedEvent fvcOpenedEvent:
                    SendUserBehaviourEvent(
                        new UserBehaviourEvent(_userId, _sessionId, "Open FVC", _userCountry));
                    break;
                case CustomWatermarkShowBannerEvent watermarkShowBannerEvent:
                    SendUserBehaviourEvent(
                        new UserBehaviourEvent(_userId, _sessionId, "Show CustomerWatermark notification popup",
                            _userCountry));
                    break;
                case GoldPackShowPurchaseFromCustomWatermarkEvent showPurchaseFromWatermarkEvent:
                    // Only this case uses the five-argument constructor to set a label; the other
                    // cases get an empty-string label.
                    SendUserBehaviourEvent(new UserBehaviourEvent(_userId, _sessionId, "Show GoldPack purchase form",
                        "From CustomerWatermark notification popup", _userCountry));
                    break;
                // Stacked case labels send one record for all four price-click classes, so which
                // plan or payment system was chosen is not included.
                case GoldPackFastSpringUnlimitedClickEvent goldPackFastSpringUnlimitedClickEvent:
                case GoldPackFastSpringOneYearClickEvent goldPackFastSpringOneYearClickEvent:
                case GoldPackPayPalUnlimitedClickEvent goldPackPayPalUnlimitedClickEvent:
                case GoldPackPayPalOneYearClickEvent goldPackPayPalOneYearClickEvent:
                    SendUserBehaviourEvent(new UserBehaviourEvent(_userId, _sessionId, "Go to the payment system", _userCountry));
                    break;
                default:
                    // Any other event type starts no request and reports that this sender did not
                    // handle it.
                    return false;
            }
            return true;
        }

        private void SendUserBehaviourEvent(UserBehaviourEvent @event)
        {
            var content = new StringContent(@event.ToJson());
            // The POST is not awaited. Send reports true as soon as the request starts, and a
            // failure never reaches the caller.
            _httpClient.PostAsync(AnalyticsBackendUrl, content).ContinueWith((rm) =>
                {
                    return;
                },
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
