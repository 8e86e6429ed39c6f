namespace Analytics.Events.FVD.FvdRemoveBrandingAttentionPopup
{
    /// <summary>
    /// In the remove-branding popup, the user chose to go on with the logo.
    /// </summary>
    public class FvdRemoveBrandingAttentionPopupContinueWithLogoClickEvent : IEvent
    {
    }
}
