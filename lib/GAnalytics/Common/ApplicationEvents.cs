namespace GAnalytics.Common
{
    /// <summary>
    /// Application events a collector's mapping turns into hits.
    /// </summary>
    public enum ApplicationEvents
    {
        ShowRemoveBrandingBannerPositive
    }
}
