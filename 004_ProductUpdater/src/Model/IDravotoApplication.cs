/*
 * Contract for an installed application that the updater tracks. It exposes version, culture, icon
 * and install state, plus timestamps from several sources. It can update itself or download an
 * update of a named type.
 */
using System;
using System.Globalization;
using FmUpdater;
using System.Windows.Media.Imaging;

namespace ProductUpdater.Model
{
	public interface IDravotoApplication
	{
		bool IsInstalled { get; }
		bool IsNewVersionAvailable { get; }
		AppType AppType { get; }
		System.Version CurrentVersion { get; }
		CultureInfo CultureInfo { get; }
		BitmapImage Icon { get; } 

		DateTime LastNotificationPopupTime { get; set; }
		DateTime LastNotificationPopupTimeProvidedByInstaller { get; }
		DateTime LastNotificationPopupTimeProvidedByApplication { get; }
		DateTime InstallationTimestamp { get; }

        string ToString();

		void Update();
		void DownloadUpdate(string updateType);
    }
}
