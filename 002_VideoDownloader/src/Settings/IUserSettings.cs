/*
 * Defines the user settings: remembered selections, advertising version providers and show
 * counters, proxy, adult-content options, automation options, download limits, persistent list
 * file names and accounts. SaveToRegistry is the explicit save call, and SettingsSaved lets
 * listeners react to a save.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Advertising;
using FMDownloaderSDK;
using VideoDownloader.Model;
using VideoDownloader.Model.Automation;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Settings
{
    /// <summary>
    /// Handler signature for SettingsSaved; it carries plain EventArgs, so no data about what
    /// changed is passed.
    /// </summary>
    public delegate void SettingsSavedEventHandler(object sender, EventArgs e);

    public interface IUserSettings
    {
        PlaylistQuality LastSelectedPlaylistQuality { get; set; }
        /// <summary>
        /// Folder lists and Accounts have only a getter, so callers change the contents of the
        /// returned list instead of replacing it.
        /// </summary>
        List<string> LastSelectedVideoFolders { get; }
        List<string> LastSelectedAudioFolders { get; }
        ConversionType LastSelectedConversion { get; set; }
        TaskAction LastSelectedAction { get; set; }
        /// <summary>
        /// Stores one checkbox state per conversion type as a pair.
        /// </summary>
        List<MutableTuple<ConversionType, bool>> iTunesCheckBoxStates { get; set; }
        IAdvertisingVersionProvider VersionProvider { get; }
        IAdvertisingVersionProvider FvdPremiumVersionProvider { get; }
        IAdvertisingVersionProvider FvdIncognitoVersionProvider { get; }
        IAdvertisingShowCounter MusicBoxAdvertisingShowCounter { get; }
        IAdvertisingShowCounter FvdPremiumAdvertisingShowCounter { get; }
        IAdvertisingShowCounter FvdIncognitoAdvertisingShowCounter { get; }
        bool HideToTray { get; set; }
        bool ShowPopups { get; set; }
        /// <summary>
        /// ProxyEnabled and Proxy are separate properties, so a stored Proxy can remain set while
        /// the proxy is disabled.
        /// </summary>
        bool ProxyEnabled { get; set; }
        bool HideAdultThumbs { get; set; }
        Proxy Proxy { get; set; }
        int LastSelectedQuality { get; set; }
        bool MakeAdultVideoHidden { get; set; }
        bool IsAutomationEnabled { get; set; }
        AutoQuality AutomationQuality { get; set; }
        AutoAction AutomationAction { get; set; }
        string AutomationOutputFolder { get; set; }
        bool IsSnifferEnabled { get; set; }
        int MaxDownloadsInPlaylist { get; set; }
        int MaxDetects { get; set; }
        int LastSelectedOptionsTab { get; set; }
        SiteID LastSelectedAccountType { get; set; }
        bool IsAdultProtecionEnabled { get; set; }
        string MasterPassword { get; set; }
        /// <summary>
        /// The speed and count limits are plain ints with no range given here; how zero or negative
        /// values are treated is up to the implementing class.
        /// </summary>
        int MaxDownloadSpeed { get; set; }
        int MaxDownloads { get; set; }
        string DownloaderPersistentListFilename { get; set; }
        string MainPersistentListFilename { get; set; }

        List<Account> Accounts { get; }
        /// <summary>
        /// The setters alone do not show whether a change is persisted; SaveToRegistry is the
        /// explicit save call.
        /// </summary>
        void SaveToRegistry();
        event SettingsSavedEventHandler SettingsSaved;
    }
}
