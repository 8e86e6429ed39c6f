using System;
using System.Globalization;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace FmUpdater
{
    /// <summary>
    /// What the update server offers for a program: its latest version and where to download it.
    /// </summary>
    public class UpdateStatus
    {
        public UpdateStatus(Version currentVersion, Version latestVersion, Uri downloadUrl)
        {
            CurrentVersion = currentVersion;
            LatestVersion = latestVersion;
            DownloadUrl = downloadUrl;
        }

        public Version CurrentVersion { get; }
        public Version LatestVersion { get; }
        public Uri DownloadUrl { get; }
        public bool IsUpdateAvailable => LatestVersion > CurrentVersion;
    }

    /// <summary>
    /// Asks the maker's update server for a program's latest version. The server answers
    /// {"version": "...", "url": "..."}.
    /// </summary>
    public static class AppUpdater
    {
        private const string CheckUrl = "https://update.vendor.example/check";

        /// <summary>
        /// Shared by every check; tests give it a handler of their own.
        /// </summary>
        public static HttpClient HttpClient { get; set; } = new HttpClient();

        public static UpdateStatus CheckForUpdate(AppType appType, Version version, CultureInfo culture)
        {
            var answer = JObject.Parse(HttpClient.GetStringAsync(CheckUrl + "?app=" + Uri.EscapeDataString(appType.GetString()) +
                "&version=" + version + "&lang=" + culture.Name).Result);
            var url = (string)answer["url"];
            return new UpdateStatus(version, Version.Parse((string)answer["version"]), string.IsNullOrEmpty(url) ? null : new Uri(url));
        }
    }
}
