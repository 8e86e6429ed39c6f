/*
 * Decides whether a speed-limit setting counts as premium. The list of premium values is fixed at
 * construction by the deceleration toggle. The two free-mode toggles are read on every call, and
 * when either is on, no speed counts as premium.
 */
using System.Linq;
using Toggling;
using VideoDownloader.Services;

namespace VideoDownloader.Models.PremiumSpeed
{
    public class PremiumSpeedChecker : IPremiumSpeedChecker
    {
        private readonly string[] _premiumSpeedList;

        public PremiumSpeedChecker()
        {
            if (Configuration.IsEnabled<DecelerationConfigToggle>())
                _premiumSpeedList = new[] { DynamicSpeedLimitList.SpeedUnlimitedString, "8192", "6144", "4096", "2048", "1024", "700", "400" };
            else
                _premiumSpeedList = new[] { DynamicSpeedLimitList.SpeedUnlimitedString, "8192", "6144" };
        }
        
        public bool IsPremiumSpeed(string speed)
        {
            if (Configuration.IsEnabled<FreeFvdConfigToggle>() || Configuration.IsEnabled<FreeFvdForWebDownloaderConfigToggle>())
            {
                return false;
            }

            return _premiumSpeedList.Contains(speed);
        }

        public bool IsPremiumSpeed(int speed)
        {
            if (Configuration.IsEnabled<FreeFvdConfigToggle>() || Configuration.IsEnabled<FreeFvdForWebDownloaderConfigToggle>())
            {
                return false;
            }

            // The int overload treats 0 as premium whatever the list holds. Other values are
            // compared by their decimal string, so 4096 is premium only when the longer
            // deceleration list was chosen.
            return speed == 0 || _premiumSpeedList.Contains(speed.ToString());
        }
    }
}
