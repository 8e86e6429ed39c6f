using Common.Features;
using FMDownloaderSDK;
using VideoDownloader.Settings;

namespace VideoDownloader.Features
{
    /// <summary>
    /// The remove-branding offer shows beside a video when the branding applies, no premium
    /// conversion offer is due instead, and the user downloads by hand (not automatically).
    /// </summary>
    public class RemoveBrandingEmergenceDeterminator : IRemoveBrandingEmergenceDeterminator
    {
        private readonly IUserSettings _userSettings;
        private readonly IBusinessFeature _premiumConversionFeature;
        private readonly IBusinessFeature _brandingFeature;

        public RemoveBrandingEmergenceDeterminator(IUserSettings userSettings, IBusinessFeature premiumConversionFeature, IBusinessFeature brandingFeature)
        {
            _userSettings = userSettings;
            _premiumConversionFeature = premiumConversionFeature;
            _brandingFeature = brandingFeature;
        }

        public bool CheckIsVisibleFor(AbstractInfo videoInfo)
        {
            return _brandingFeature.IsApplicable() && !_premiumConversionFeature.IsApplicable() && !_userSettings.IsAutomationEnabled;
        }
    }
}
