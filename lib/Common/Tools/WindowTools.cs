/*
 * Two independent helpers: one turns the running Windows version numbers into a release name, the
 * other pulls a saved window rectangle back inside the current virtual screen.
 */
using System;
using System.Windows;

namespace Common.Tools
{
    /// <summary>
    /// The Windows version by its name ("Windows 10"), for statistics.
    /// </summary>
    public static class FriendlyOsVersion
    {
        public static string VersionString
        {
            get
            {
                var os = Environment.OSVersion;
                // Non-NT platforms, and NT versions not listed below, fall back to the runtime's
                // own version text.
                if (os.Platform != PlatformID.Win32NT) return os.VersionString;
                var version = os.Version.Major + "." + os.Version.Minor;
                switch (version)
                {
                    case "5.1": return "Windows XP";
                    case "6.0": return "Windows Vista";
                    case "6.1": return "Windows 7";
                    case "6.2": return "Windows 8";
                    case "6.3": return "Windows 8.1";
                    // Windows 11 also reports version 10.0, so only its build number, 22000 or
                    // above, tells it apart.
                    case "10.0": return os.Version.Build >= 22000 ? "Windows 11" : "Windows 10";
                    default: return os.VersionString;
                }
            }
        }
    }

    /// <summary>
    /// Keeps a window's saved place and size on the screens there are now.
    /// </summary>
    public static class WindowPlaceAndSizeValidator
    {
        public static void ValidateStartPlaceAndSize(ref double left, ref double top, ref double width, ref double height)
        {
            width = Math.Min(width, SystemParameters.VirtualScreenWidth);
            height = Math.Min(height, SystemParameters.VirtualScreenHeight);
            // Width is capped first so the clamp range never inverts. Example: with screen left 0
            // and width 1920, a window 800 wide at left 1500 ends at min(1500, 1120) = 1120, and a
            // left of -300 becomes 0.
            left = Math.Max(SystemParameters.VirtualScreenLeft, Math.Min(left, SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - width));
            // Top is clamped the same way, using the virtual screen's top and height.
            top = Math.Max(SystemParameters.VirtualScreenTop, Math.Min(top, SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - height));
        }
    }
}
