/*
 * Turns known application events into Google Analytics Measurement Protocol event hits and posts
 * them as form data under one of three tracking ids. Send matches the event's runtime type and
 * calls SendGoogleAnalyticsEvent. That method builds the form with the fluent builder, starts the
 * POST without awaiting it, and records the task in a list guarded by a lock. A continuation then
 * removes the task and disposes the form and the response. HandleApplicationShutdown waits on
 * whatever tasks are still listed, giving pending hits up to ten seconds to finish.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Analytics.Events.FVC;

namespace Analytics.Google
{
    public class GoogleAnalyticsSender : IAnalyticsSender, IApplicationShutdownHandler
    {
        /// <summary>
        /// Every hit goes to this one endpoint; only the form fields differ between events.
        /// </summary>
        private const string GoogleAnalyticsApiUrl = "http://www.google-analytics.com/collect";
        private readonly HttpClient _httpClient;
        private readonly string _clientId;
        /// <summary>
        /// The tracking ids are used as follows: the experiment events use
        /// FvcExperimentsTrackingId, YoutubeParsingFailedEvent uses FvdPremiumPackTrackingId, and
        /// every other mapped event uses GoldPackSalesPipelineTrackingId.
        /// </summary>
        private const string GoldPackSalesPipelineTrackingId = "UA-00000000-10";
        private const string FvcExperimentsTrackingId = "UA-00000000-54";
        private const string FvdPremiumPackTrackingId = "UA-00000000-48";
        /// <summary>
        /// These are the category strings sent as ec. For the two experiment categories, the action
        /// is variant text taken from the event rather than a fixed word.
        /// </summary>
        private const string NPS = "NPS";
        private const string CommonActivationWindow = "Common Activation Window";
        private const string WatermarkExperiment = "A/B_Test_Video_logo";
        private const string SpeedPack = "Speed Pack";
        private const string LicenseServerStatusInaccessibility = "License Server Status Inaccessibility";
        private const string SalesPipeline = "Sales Pipeline";
        private const string CustomWatermark = "Custom Watermark";
        private const string Tier2PriceEuro = "A/B_Test_Tier_2_price_euro";
        private const string ReactivateKey = "ReactivationKey";
        private const string ParsingErrors = "ParsingErrors";

        /// <summary>
        /// Holds requests that have started but whose continuation has not yet removed them. It is
        /// shared by callers of Send, by continuations and by shutdown, so every access takes
        /// _locker.
        /// </summary>
        private readonly List<Task> _runningRequests = new List<Task>();
        private readonly object _locker = new object();

        public GoogleAnalyticsSender(HttpClient httpClient, string clientId)
        {
            _httpClient = httpClient;
            _clientId = clientId;
        }

        public void HandleApplicationShutdown()
        {
            try
            {
                lock (_locker)
                {
                    // The lock is held for the whole wait, so continuations finishing during it,
                    // and any new sends, block on _locker until WaitAll returns. If a listed
                    // request faulted or was cancelled, WaitAll throws an AggregateException; the
                    // catch swallows it so shutdown goes on. A timeout just returns false and is
                    // ignored.
                    Task.WaitAll(_runningRequests.ToArray(), TimeSpan.FromSeconds(10));
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns true when the event type is mapped and a hit has been started, and false
        /// otherwise. Because the method is virtual, a subclass can override it and reuse the
        /// protected SendGoogleAnalyticsEvent.
        /// </summary>
        public virtual bool Send(IEvent @event)
        {
            // The first matching case wins. No listed event class derives from another, so
            // reordering the cases does not change which mapping applies.
            switch (@event)
            {
                case FeedbackSentEvent feedbackSentEvent:
                    // The rating becomes the label as decimal text; for example, Rate 4 gives
                    // el=4.
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, NPS, "send_feedback", feedbackSentEvent.Rate.ToString());
                    break;
                case FeedbackBannerClosedEvent feedbackBannerClosedEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, NPS, "close_banner");
                    break;
                case FeedbackBannerShownEvent feedbackBannerShownEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, NPS, "show_banner");
                    break;
                case LicenseKeyActivatedInCommonActivationWindowEvent licenseActivatedInWindowEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, CommonActivationWindow, "activation");
                    break;
                case CommonActivationWindowClosedEvent commonActivationWindowClosedEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, CommonActivationWindow, "close_window");
                    break;
                case ToolbarActivateKeyButtonClickedEvent toolbarButtonClickedEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, CommonActivationWindow, "show_window");
                    break;
                case ExperimentWatermarkOnAppStartEvent experimentWatermarkEvent:
                    // The prefixed variant is the action; for example, an event built with "B"
                    // sends action "6_v2_B".
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, WatermarkExperiment, experimentWatermarkEvent.VariantLogo);
                    break;
                case ExperimentWatermarkOnAppFirstStartEvent experimentWatermarkEvent:
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, WatermarkExperiment, experimentWatermarkEvent.CaseName);
                    break;
                case GiraffeSpeedPackShowFormEvent speedPackShowFormEvent:
                    // The label here is fixed. The sale case below reuses the same action and puts
                    // the payment-system code in the label instead.
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, SpeedPack, "sale_speed_pack", "show_speed_pack_purchase_form_45%");
                    break;
                case GiraffeSpeedPackSaleEvent speedPackSaleEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, SpeedPack, "sale_speed_pack", speedPackSaleEvent.CodePaymentSystem);
                    break;
                case LicenseServerStatusInaccessibilityEvent licenseServerInaccessibilityEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, LicenseServerStatusInaccessibility, "host_server_changed");
                    break;
                case GoldPackShowPurchaseFromMenuEvent showPurchaseFromMenuEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, SalesPipeline, "show_gold_purchase_form", "2_prices_help");
                    break;
                case GoldPackShowPurchaseFromAdsEvent showPurchaseFromAdsEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, SalesPipeline, "show_gold_purchase_form", "2_prices_main_banner_install");
                    break;
                case GoldPackShowPurchaseFromDvdEvent showPurchaseFromDvdEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, SalesPipeline, "show_gold_purchase_form", "2_prices_DVD");
                    break;
                case GoldPackShowPurchaseFromConversionEvent showPurchaseFromConversionEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, SalesPipeline, "show_gold_purchase_form", "2_prices_conversion");
                    break;
                case GoldPackShowPurchaseEvent showPurchaseEvent:
                    // This has the same action as the four sourced cases above but passes no
                    // label, so the form has no el field.
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, SalesPipeline, "show_gold_purchase_form");
                    break;
                case GoldPackShowPurchaseFromCustomWatermarkEvent showPurchaseEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, CustomWatermark, "show_purchase_form");
                    break;
                case CustomWatermarkShowBannerEvent watermarkShowBannerEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, CustomWatermark, "show_banner");
                    break;
                case GoldPackFastSpringOneYearClickEvent goldPackFastSpringOneYearClickEvent:
                    // The four price-click cases follow one pattern: the action names the plan,
                    // the label names the payment method ("card" or "paypal"), and the category
                    // comes from the event's watermark flag.
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, GetCategoryForCustomWatermarkTaggedEvent(goldPackFastSpringOneYearClickEvent), "gold_9_price_selected", "card");
                    break;
                case GoldPackFastSpringUnlimitedClickEvent goldPackFastSpringUnlimitedClickEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, GetCategoryForCustomWatermarkTaggedEvent(goldPackFastSpringUnlimitedClickEvent), "gold_19_price_selected", "card");
                    break;
                case GoldPackPayPalOneYearClickEvent goldPackPayPalOneYearClickEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, GetCategoryForCustomWatermarkTaggedEvent(goldPackPayPalOneYearClickEvent), "gold_9_price_selected", "paypal");
                    break;
                case GoldPackPayPalUnlimitedClickEvent goldPackPayPalUnlimitedClickEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, GetCategoryForCustomWatermarkTaggedEvent(goldPackPayPalUnlimitedClickEvent), "gold_19_price_selected", "paypal");
                    break;
                case ExperimentPriceTier2EuroEvent experimentPriceEvent:
                    // The currency variant text is sent unchanged as the action, and no label is
                    // sent.
                    SendGoogleAnalyticsEvent(FvcExperimentsTrackingId, Tier2PriceEuro, experimentPriceEvent.CurrencyVariant);
                    break;
                case ReactivateKeyShowEvent reactivateKeyShowedEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, ReactivateKey, "show_button");
                    break;
                case ReactivateKeySuccessEvent reactivateKeySuccessEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, ReactivateKey, "show_success");
                    break;
                case ReactivateKeyFailedEvent reactivateKeyFailedEvent:
                    SendGoogleAnalyticsEvent(GoldPackSalesPipelineTrackingId, ReactivateKey, "show_fail");
                    break;
                case YoutubeParsingFailedEvent youtubeParsingFailedEvent:
                    // The failing URL becomes the label; the builder trims it to 500 bytes,
                    // and the error message is not sent.
                    SendGoogleAnalyticsEvent(FvdPremiumPackTrackingId, ParsingErrors, "parse", youtubeParsingFailedEvent.ErrorUrl);
                    break;
                default:
                    // Unmapped events start no request and return false, so Analytics can detect
                    // an event that no sender handled.
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Chooses the category from the flag. For example, a GoldPackPayPalOneYearClickEvent built
        /// with true is sent under "Custom Watermark"; built with false, it is sent under "Sales
        /// Pipeline".
        /// </summary>
        private string GetCategoryForCustomWatermarkTaggedEvent(CustomWatermarkTaggedEvent @event)
        {
            return @event.IsCustomWatermark ? CustomWatermark : SalesPipeline;
        }

        /// <summary>
        /// label defaults to null, and the builder leaves out el for null, so three-argument calls
        /// send no label. The builder trims category, action and label to their UTF-8 byte limits.
        /// </summary>
        protected void SendGoogleAnalyticsEvent(string trackingId, string category, string action, string label = null)
        {
            // The explicit cast runs the builder's conversion operator. That yields the form with
            // v=1, t=event, tid, cid, ec, ea and an el field when a label is set.
            var googleAnalyticsContent = (FormUrlEncodedContent)Build.HttpContentForGoogleAnalytics
                .WithTrackingId(trackingId)
                .WithClientId(_clientId)
                .WithCategory(category)
                .WithAction(action)
                .WithLabel(label);

            var runningRequestTask = _httpClient.PostAsync(GoogleAnalyticsApiUrl, googleAnalyticsContent);
            // The task is added before the continuation is attached, so the removal always runs
            // after the add, even if the request has already finished. No completed task is left
            // in the list.
            AddRunningRequest(runningRequestTask);
            // This runs on both success and failure, so every request leaves the pending list and
            // its form and answer are disposed.
            runningRequestTask.ContinueWith((task) =>
            {
                RemoveRunningRequest(runningRequestTask);
                googleAnalyticsContent.Dispose();
                // Result is read only after a successful completion, because reading it on a
                // faulted or cancelled task would throw inside the continuation.
                if (task.Status == TaskStatus.RanToCompletion) task.Result.Dispose();
            });
        }

        private void AddRunningRequest(Task task)
        {
            lock (_locker)
            {
                _runningRequests.Add(task);
            }
        }

        private void RemoveRunningRequest(Task result)
        {
            lock (_locker)
            {
                // Each task is added once and removed only by its own continuation, so a task is
                // never removed before it is added.
                if (_runningRequests.Contains(result))
                {
                    _runningRequests.Remove(result);
                }
            }
        }
    }
}
