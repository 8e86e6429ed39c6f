using System.Configuration;

namespace Toggling
{
    /// <summary>
    /// Build-flavour switches read from the appSettings of the application's configuration file,
    /// keyed by the toggle's class name: on only when the value is "true" (any case).
    /// </summary>
    public static class Configuration
    {
        public static bool IsEnabled<T>()
        {
            bool.TryParse(ConfigurationManager.AppSettings[typeof(T).Name], out var isEnabled);
            return isEnabled;
        }
    }

    /// <summary>
    /// Lowers the default speed and, without the premium pack, holds downloads while conversions
    /// run.
    /// </summary>
    public class DecelerationConfigToggle { }

    /// <summary>
    /// The free build: no speed limit, no split tests.
    /// </summary>
    public class FreeFvdConfigToggle { }

    /// <summary>
    /// The free build shipped with the web downloader.
    /// </summary>
    public class FreeFvdForWebDownloaderConfigToggle { }
}
