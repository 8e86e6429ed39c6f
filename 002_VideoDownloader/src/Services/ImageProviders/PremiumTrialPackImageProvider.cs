/*
 * Returns a fixed resource path for the premium trial pack's box image.
 */
namespace VideoDownloader.Services.ImageProviders
{
    public class PremiumTrialPackImageProvider : ITrialPackImageProvider
    {
        public string BoxImagePath => "/Resources/ic_box_hd.png";
    }
}
