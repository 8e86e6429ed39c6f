/*
 * Turns the attention popup's user actions into analytics events and passes each one to the
 * injected IAnalytics.
 */
using Monetization.Services;
using Analytics;

namespace VideoDownloader.Services
{
    public class PaidFunctionalityAttentionPopupAnalyticsSender : IPaidFunctionalityAttentionPopupAnalyticsSender
    {
        private readonly IAnalytics _analytics;

        public PaidFunctionalityAttentionPopupAnalyticsSender(IAnalytics analytics)
        {
            _analytics = analytics;
        }

        public void SendShowPopupEvent()
        {
            // Sent when the popup is shown.
            _analytics.HandleEvent(new Analytics.Events.FVD.FvdRemoveBrandingAttentionPopup.FvdRemoveBrandingAttentionPopupShowEvent());
        }

        public void SendClosePopupEvent()
        {
        }

        public void SendRemoveBrandingClickEvent()
        {
            // The remove-branding button maps to the download-without-logo click event.
            _analytics.HandleEvent(new Analytics.Events.FVD.FvdRemoveBrandingAttentionPopup.FvdRemoveBrandingAttentionPopupDownloadWithoutLogoClickEvent());
        }

        public void SendContinueClickEvent()
        {
            // The continue button maps to the continue-with-logo click event.
            _analytics.HandleEvent(new Analytics.Events.FVD.FvdRemoveBrandingAttentionPopup.FvdRemoveBrandingAttentionPopupContinueWithLogoClickEvent());
        }
    }
}
