using System;

namespace ProductUpdater.Services
{
	public interface IUpdateDownloader
	{
		/// <summary>
		/// updateType is passed through from IDravotoApplication.DownloadUpdate.
		/// </summary>
		void Download(Uri onlineInstallerUrl, string localName, string updateType);
	}
}
