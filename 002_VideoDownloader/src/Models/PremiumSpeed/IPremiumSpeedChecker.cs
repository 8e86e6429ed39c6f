/*
 * Tells whether a download speed, given as text or as an integer, counts as premium.
 */
namespace VideoDownloader.Models.PremiumSpeed
{
    public interface IPremiumSpeedChecker
    {
        bool IsPremiumSpeed(string speed);
        bool IsPremiumSpeed(int speed);
    }
}
