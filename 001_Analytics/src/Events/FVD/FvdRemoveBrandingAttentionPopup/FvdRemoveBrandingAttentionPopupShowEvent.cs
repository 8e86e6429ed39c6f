namespace Analytics.Events.FVD.FvdRemoveBrandingAttentionPopup
{
    /// <summary>
    /// The popup that asks to remove the logo from downloads was shown.
    /// </summary>
    public class FvdRemoveBrandingAttentionPopupShowEvent : IEvent
    {
    }
}
