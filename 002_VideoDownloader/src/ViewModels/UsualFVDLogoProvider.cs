/*
 * Gives the standard logo as one constant resource path on every call.
 */
using Common.Tools;

namespace VideoDownloader.ViewModels
{
    public class UsualFVDLogoProvider : IFVDLogoProvider
    {
        public string GetFvdLogo()
        {
            return "/DorteTra/Resources/logo_FVD.png";
        }
    }
}
