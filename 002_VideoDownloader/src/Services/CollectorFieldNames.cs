/*
 * Holds the field names under which the statistics builder records program, system and video
 * download data. The string values, not the member names, are what appear as keys in the collected
 * data.
 */
using System;


namespace VideoDownloader.Services
{
    /// <summary>
    /// The fields are static readonly rather than const, so other assemblies read each value at run
    /// time instead of copying it in when they compile.
    /// </summary>
    public static class CollectorFieldNames
    {
        // program
        public static readonly string SessionID = "SessionID";
        public static readonly string ProgramName = "ProgramName";
        public static readonly string Guid = "Guid";
        public static readonly string ScreenResolution = "ScreenResolution";
        public static readonly string ProgramVersion = "ProgramVersion";

        // system
        public static readonly string OSVersion = "OperatingSystemVersion";
        public static readonly string Is64BitOS = "Is64BitOS";
        public static readonly string IEVersion = "InternetExplorerVersion";
        public static readonly string FirefoxVersion = "FirefoxVersion";
        public static readonly string ChromeVersion = "ChromeVersion";
        public static readonly string CPU_Name = "CPUName";
        public static readonly string TotalRAM = "TotalRam";
        public static readonly string IsGenuineWindows = "IsGenuine";
        public static readonly string WindowsEdition = "WindowsEdition";
        public static readonly string ProxyEnable = "ProxyEnable";

        // fvd
        public static readonly string IsNewUser = "IsNewUser";
        public static readonly string DefaultQuality = "DefaultQuality";
        public static readonly string SelectedQuality = "SelectedQuality";
        public static readonly string QualityChanged = "QualityChanged";
        public static readonly string QualitiesCount = "QualitiesCount";
        public static readonly string AvailableYoutubeQualities = "AvailableYoutubeQualities";
        public static readonly string VideosCount = "VideosCount";
        public static readonly string SelectedVideosCount = "SelectedVideosCount";
        public static readonly string DownloadedVideosCount = "DownloadedVideosCount";
        public static readonly string Url = "Url";
        public static readonly string SiteID = "SiteID";
        public static readonly string UrlType = "UrlType";
        public static readonly string ButtonType = "ButtonType";
        public static readonly string VideoKeywords = "VideoKeywords";
        public static readonly string SelectedAction = "SelectedAction";
        public static readonly string Duration = "Duration";
        public static readonly string OneClickModeEnable = "OneClickModeEnable";
    }
}
