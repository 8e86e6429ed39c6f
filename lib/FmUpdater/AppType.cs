using System.ComponentModel;
using System.Reflection;

namespace FmUpdater
{
    /// <summary>
    /// The products that the updater knows; each one's string is its folder under Software\Dravoto.
    /// </summary>
    public enum AppType
    {
        [Description("DorteTra")]
        VideoDownloader,
        [Description("VideoConverter")]
        VideoConverter
    }

    public static class AppTypeExtensions
    {
        public static string GetString(this AppType appType)
        {
            var attribute = typeof(AppType).GetField(appType.ToString()).GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? appType.ToString();
        }
    }
}
