namespace Analytics.Events.FVD.FvdRemoveBrandingAttentionPopup
{
    /// <summary>
    /// In the remove-branding popup, the user chose to download without the logo.
    /// </summary>
    public class FvdRemoveBrandingAttentionPopupDownloadWithoutLogoClickEvent : IEvent
    {
    }
}
