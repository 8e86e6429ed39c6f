/*
 * Maps each known event type to a Google Analytics event on one of three properties, choosing its
 * category, action and label, and leaves every other event to the base sender. Send is the single
 * entry. A type switch picks the case, and most cases call the inherited SendGoogleAnalyticsEvent
 * directly. The parsing library events go through SendParsingLibraryEvent, and the download events
 * build their label with GetDownloadLabel. Send returns true for the events it handled itself and
 * whatever the base returns for the rest. The class adds no fields of its own, only constants.
 */
using System.Linq;
using System.Net.Http;
using Analytics.Events.Common;
using Analytics.Events.FVC.SplitTests.YouTubeParsingLibraryUsage;
using Analytics.Events.FVD;
using Analytics.Events.FVD.FvdRemoveBrandingAttentionPopup;

namespace Analytics.Google
{
    /// <summary>
    /// Sends the downloader's (FVD) events to Google Analytics; the converter's events it is also
    /// given, such as a failed YouTube parse, go on as the base sender maps them.
    /// </summary>
    public class FvdGoogleAnalyticsSender : GoogleAnalyticsSender
    {
        /// <summary>
        /// Usage, sales and experiments go to separate properties.
        /// </summary>
        private const string FvdUseStatTrackingId = "UA-00000000-2";
        private const string FvdSalesTrackingId = "UA-00000000-1";
        private const string FvdExperimentsTrackingId = "UA-00000000-55";
        private const string Application = "Application";
        private const string Download = "Download";
        private const string Parsing = "Parsing";
        private const string PaidPack = "Paid Pack";
        private const string Subscription = "Subscription";
        private const string PremiumConversion = "Premium Conversion";
        private const string RemoveBrandingAttentionPopup = "Remove Branding Attention Popup";
        private const string Experiments = "Experiments";
        private const string YouTubeParsingLibraryUsage = "YouTubeParsingLibraryUsage";

        /// <summary>
        /// The client id is handed to the base as it is; App passes the settings' user id as text.
        /// </summary>
        public FvdGoogleAnalyticsSender(HttpClient httpClient, string clientId) : base(httpClient, clientId)
        {
        }

        /// <summary>
        /// Events this sender does not know are left to the base sender, which returns false for
        /// unknown events.
        /// </summary>
        public override bool Send(IEvent @event)
        {
            // The first case whose type matches wins. The event types here are siblings, so
            // reordering them changes nothing. A case for a base type such as DownloadEvent or
            // ExperimentGroupEvent would have to come after its subclasses' cases, or the compiler
            // rejects those cases as unreachable. A null event matches no type pattern and reaches
            // default.
            switch (@event)
            {
                case ApplicationOpenedEvent openedEvent:
                    // The label here is the version alone; the launch case below adds the edition
                    // in front of it.
                    SendGoogleAnalyticsEvent(FvdUseStatTrackingId, Application, "open", openedEvent.Version);
                    break;
                case FvdApplicationLaunchEvent launchEvent:
                    // The label joins edition and version, as "FVD 9.1.0".
                    SendGoogleAnalyticsEvent(FvdUseStatTrackingId, Application, "launch", $"{launchEvent.ApplicationShortName} {launchEvent.Version}");
                    break;
                case FreeFvdForWebDownloaderApplicationLaunchEvent freeLaunchEvent:
                    // Only category and action are sent, with no label, as for the other marker
                    // events.
                    SendGoogleAnalyticsEvent(FvdUseStatTrackingId, Application, "launch_free_fvd_for_web_downloader");
                    break;
                // The pairs are joined in the dictionary's enumeration order, so the label's order
                // depends on the dictionary given. An empty dictionary gives an empty label.
                case FvdStartSessionEvent startSessionEvent:
                    // Every test and its group in one label, as "AdvancedCrossSale:B,YouTubeParsingLibraryUsage:Enabled".
                    SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, Experiments, "start_session",
                        string.Join(",", startSessionEvent.ExperimentGroups.Select(pair => $"{pair.Key}:{pair.Value}")));
                    break;
                case RollExperimentEvent rollEvent:
                    // The action carries the experiment id, so each split test gets its own
                    // action, e.g. roll_YouTubeParsingLibraryUsage with label Enabled. A group
                    // given without a roll is told apart by the forced_ prefix below.
                    SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, Experiments, "roll_" + rollEvent.ExperimentId, rollEvent.GroupName);
                    break;
                case ForcedExperimentEvent forcedEvent:
                    SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, Experiments, "forced_" + forcedEvent.ExperimentId, forcedEvent.GroupName);
                    break;
                case FvdFirstOpenEvent firstOpenEvent:
                    // first_open and first_start come from two different split tests, but both put
                    // only the group name in the label, so the action alone tells the tests apart.
                    SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, Experiments, "first_open", firstOpenEvent.Group.GroupName);
                    break;
                case FvdFirstStartEvent firstStartEvent:
                    SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, Experiments, "first_start", firstStartEvent.Group.GroupName);
                    break;
                // The parsing library events are grouped by the user's group in the category, as
                // "YouTubeParsingLibraryUsage_Enabled".
                case ParsingStartedEvent parsingStartedEvent:
                    // The parser's type name is the label; the failed and succeeded cases below
                    // send no label.
                    SendParsingLibraryEvent(parsingStartedEvent, "parsing_started", parsingStartedEvent.ParserTypeName);
                    break;
                case ParserFailEvent parserFailEvent:
                    // For group Enabled and parser name P, this sends category
                    // YouTubeParsingLibraryUsage_Enabled, action parser_fail and label P to the
                    // experiments property.
                    SendParsingLibraryEvent(parserFailEvent, "parser_fail", parserFailEvent.ParserName);
                    break;
                case ParsingFailedEvent parsingFailedEvent:
                    SendParsingLibraryEvent(parsingFailedEvent, "parsing_failed");
                    break;
                case ParsingSucceededEvent parsingSucceededEvent:
                    SendParsingLibraryEvent(parsingSucceededEvent, "parsing_succeeded");
                    break;
                case YoutubeParsingSucceedEvent parsingSucceedEvent:
                    // These two go to the usage property under the Parsing category, not to the
                    // experiments property with group-based categories.
                    SendGoogleAnalyticsEvent(FvdUseStatTrackingId, Parsing, "youtube_succeed");
                    break;
                case YoutubeParsingIssueEvent parsingIssueEvent:
                    SendGoogleAnalyticsEvent(FvdUseStatTrackingId, Parsing, "youtube_issue", parsingIssueEvent.Issue);
                    break;
                // Playlist labels end with the number of videos.
                case StartPlaylistDownloadEvent startPlaylistEvent:
                    // For MP4, 1280x720, 01:10:00, 734003200 bytes and 12 videos, the label is
                    // "MP4 1280x720 01:10:00 734003200 12".
                    SendGoogleAnalyticsEvent(FvdUseStatTrackingId, Download, "start_playlist", $"{GetDownloadLabel(startPlaylistEvent)} {startPlaylistEvent.CountVideo}");
                    break;
                case StopPlaylistDownloadEvent stopPlaylistEvent:
                    SendGoogleAnalyticsEvent(FvdUseStatTrackingId, Download, "stop_playlist", $"{GetDownloadLabel(stopPlaylistEvent)} {stopPlaylistEvent.CountVideo}");
                    break;
                case StartDownloadEvent startDownloadEvent:
                    // A single video's download start; unlike the playlist cases, its label has no
                    // video count.
                    SendGoogleAnalyticsEvent(FvdUseStatTrackingId, Download, "start_video", GetDownloadLabel(startDownloadEvent));
                    break;
                case FvdVideoDownloadEvent videoDownloadEvent:
                    SendGoogleAnalyticsEvent(FvdUseStatTrackingId, Download, "video_downloaded", GetDownloadLabel(videoDownloadEvent));
                    break;
                case ShowPremiumConversionPurchaseFormEvent conversionFormEvent:
                    // The same show_purchase_form action is used under three categories here:
                    // Premium Conversion, Paid Pack and Subscription keep them apart. In this case
                    // the label is the premium format.
                    SendGoogleAnalyticsEvent(FvdSalesTrackingId, PremiumConversion, "show_purchase_form", conversionFormEvent.PremiumFormat);
                    break;
                // The pack, or the payment method with the pack, is the label of every sales step.
                case ShowPaidOfferEvent showPaidOfferEvent:
                    SendGoogleAnalyticsEvent(FvdSalesTrackingId, PaidPack, "show_purchase_form", showPaidOfferEvent.Pack);
                    break;
                case ClickPaidOneYearEvent clickPaidOneYearEvent:
                    SendGoogleAnalyticsEvent(FvdSalesTrackingId, PaidPack, "one_year_price_selected", clickPaidOneYearEvent.Pack);
                    break;
                case ClickPaidUnlimitedEvent clickPaidUnlimitedEvent:
                    SendGoogleAnalyticsEvent(FvdSalesTrackingId, PaidPack, "unlimited_price_selected", clickPaidUnlimitedEvent.Pack);
                    break;
                case ShowSubscriptionOfferEvent showSubscriptionOfferEvent:
                    SendGoogleAnalyticsEvent(FvdSalesTrackingId, Subscription, "show_purchase_form", showSubscriptionOfferEvent.Pack);
                    break;
                case ClickSubscriptionOneMonthEvent clickOneMonthEvent:
                    SendGoogleAnalyticsEvent(FvdSalesTrackingId, Subscription, "one_month_selected", clickOneMonthEvent.Pack);
                    break;
                case ClickSubscriptionSixMonthsEvent clickSixMonthsEvent:
                    SendGoogleAnalyticsEvent(FvdSalesTrackingId, Subscription, "six_months_selected", clickSixMonthsEvent.Pack);
                    break;
                case ClickSubscriptionUnlimitedEvent clickUnlimitedEvent:
                    SendGoogleAnalyticsEvent(FvdSalesTrackingId, Subscription, "unlimited_selected", clickUnlimitedEvent.Pack);
                    break;
                case FvdRemoveBrandingAttentionPopupShowEvent popupShowEvent:
                    // The popup's three steps carry no label, so only the action tells them apart.
                    SendGoogleAnalyticsEvent(FvdSalesTrackingId, RemoveBrandingAttentionPopup, "show_popup");
                    break;
                case FvdRemoveBrandingAttentionPopupDownloadWithoutLogoClickEvent withoutLogoClickEvent:
                    SendGoogleAnalyticsEvent(FvdSalesTrackingId, RemoveBrandingAttentionPopup, "download_without_logo_click");
                    break;
                case FvdRemoveBrandingAttentionPopupContinueWithLogoClickEvent withLogoClickEvent:
                    SendGoogleAnalyticsEvent(FvdSalesTrackingId, RemoveBrandingAttentionPopup, "continue_with_logo_click");
                    break;
                default:
                    // The base result is returned as it is, and the true below is skipped.
                    return base.Send(@event);
            }
            // Reached only through a break, that is, for events this class sent itself.
            return true;
        }

        /// <summary>
        /// The category joins the YouTubeParsingLibraryUsage constant and the group name with an
        /// underscore. That constant is separate from the split test's Identifier, so renaming one
        /// does not change the other. The label defaults to null for events that have none.
        /// </summary>
        private void SendParsingLibraryEvent(ExperimentGroupEvent @event, string action, string label = null)
        {
            SendGoogleAnalyticsEvent(FvdExperimentsTrackingId, $"{YouTubeParsingLibraryUsage}_{@event.Group.GroupName}", action, label);
        }

        /// <summary>
        /// Format, frame size, duration and size in bytes, as "MP4 1280x720 00:05:30 1048576".
        /// </summary>
        private static string GetDownloadLabel(DownloadEvent @event)
        {
            // A null Format or Duration becomes empty text in the interpolation, leaving a bare
            // space. Sound-only downloads show 0x0.
            return $"{@event.Format} {@event.Width}x{@event.Height} {@event.Duration} {@event.Size}";
        }
    }
}
