/*
 * Gives the premium logo as one constant resource path on every call.
 */
using Common.Tools;

namespace VideoDownloader.ViewModels
{
    class PremiumFVDLogoProvider : IFVDLogoProvider
    {
        public string GetFvdLogo()
        {
            return "/DorteTra/Resources/logo_premium_FVD.png";
        }
    }
}
