/*
 * Returns a fixed resource path for the remove-branding trial pack's box image.
 */
namespace VideoDownloader.Services.ImageProviders
{
    public class RemoveBrandingTrialPackImageProvider : ITrialPackImageProvider
    {
        public string BoxImagePath => "/Resources/ic_box_logo.png";
    }
}
