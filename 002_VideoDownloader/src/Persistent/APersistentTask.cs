/*
 * Saves a playlist download so it can be rebuilt later as a view model. The constructor copies the
 * playlist's temp file paths and stores one PersistentParameters entry per subtask in the
 * selection result, holding its action, temp paths, finished flag, info and paused flag. It also
 * gives the playlist itself a Download-action entry. After deserialization, Restore refills the
 * service fields from the MainViewModel and returns a PersistentDownloadInfoViewModel. That view
 * model holds a creator delegate that builds the PlaylistViewModel only when invoked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Model.Tasks;
using VideoDownloader.ViewModels;
using VideoDownloader.Tools;
using VideoDownloader.Properties;
using VideoDownloader.Services;
using VideoDownloader.Settings;
using DownloaderCommon;
using RalsaBex;
using FMDownloaderSDK;
using VideoDownloader.Model.Services;
using VideoDownloader.TaskManagers;
using Common;
using Common.Features;
using Analytics;

namespace VideoDownloader.Persistent
{
	[Serializable]
	public abstract class APersistentTask : IPersistentTask
	{
		public abstract PersistentDownloadInfoViewModel Restore(MainViewModel mainViewModel);

		public List<string> TempFileNames { get; set; }

		/// <summary>
		/// Uses the private-video placeholder only when the item is adult and hiding is on. For
		/// example, isAdult true with needToHideAdultThumbs false still gives the site thumbnail.
		/// </summary>
		protected Bitmap CreateSiteIcon(SiteID siteID, bool needToHideAdultThumbs, bool isAdult)
		{
			if (isAdult && needToHideAdultThumbs)
				return Resources.privateVideo;
			else
				return siteID.GetSiteThumbnail();
		}
	}

	[Serializable]
	public class PlaylistPersistentTask : APersistentTask
	{
		/// <summary>
		/// The thumbnail file is read only when the creator delegate in Restore runs, not at
		/// restore time.
		/// </summary>
		private readonly string _thumbnailPath;
		/// <summary>
		/// Saved queue index, handed to the restored view model so the task can go back to its old
		/// place.
		/// </summary>
		private readonly int _queuePosition;
		private readonly ISubtaskInfo _info;
		private readonly AbstractSelectionResult _selectionResult;
		// The services are not saved; Restore takes them from the main view model.
		[NonSerialized] private IBusinessFeature _brandingFeature;
		[NonSerialized] private IUserSettings _userSettings;
		[NonSerialized] private RalsaBex.IOptions _options;
		[NonSerialized] private DownloadManager _downloadManager;
		[NonSerialized] private WatermarkService _watermarkService;
		[NonSerialized] private ApplicationSettings _applicationSettings;
		[NonSerialized] private IAnalytics _analytics;

		/// <summary>
		/// selectionResult must be a PlaylistSelectionResult: otherwise the as-casts below give
		/// null and setting SubtasksPersistentParameters throws.
		/// </summary>
		public PlaylistPersistentTask(PlaylistTask task, string thumbnailPath, int queuePosition, ISubtaskInfo info, AbstractSelectionResult selectionResult, IBusinessFeature brandingFeature, IUserSettings userSettings, RalsaBex.IOptions options, DownloadManager downloadManager, WatermarkService watermarkService, ApplicationSettings applicationSettings, IAnalytics analytics)
		{
			_thumbnailPath = thumbnailPath;
			_queuePosition = queuePosition;
			_brandingFeature = brandingFeature;
			_info = info;
			_selectionResult = selectionResult;
			_userSettings = userSettings;
			_options = options;
			_downloadManager = downloadManager;
			_watermarkService = watermarkService;
			_applicationSettings = applicationSettings;
			_analytics = analytics;

			// Builds a new list from the task's paths, so this object keeps its own list instead
			// of sharing the task's.
			TempFileNames = new List<string>(task.TempPathes);
			(selectionResult as PlaylistSelectionResult).SubtasksPersistentParameters = new List<PersistentParameters>();
			task.ForEach(
				(ISubtask subtask) =>
				{
					(selectionResult as PlaylistSelectionResult).SubtasksPersistentParameters.Add(new PersistentParameters(subtask.CurrentAction, subtask.TempPathes, subtask.State.IsFinished(), subtask.Info) { IsPaused = subtask.State == State.Paused });
				}
			);
			// The playlist-level entry is always Download, not finished, with null info; only its
			// paused flag comes from the task state.
			_selectionResult.PersistentParameters = new PersistentParameters(TaskAction.Download, TempFileNames, false, null) { IsPaused = task.State == State.Paused };
		}

		public override PersistentDownloadInfoViewModel Restore(MainViewModel mainViewModel)
		{
			// The service fields are NonSerialized, so they are null after deserialization until
			// set here; the creator and CreateSiteIcon below read them.
			_brandingFeature = mainViewModel.BrandingFeature;
			_userSettings = mainViewModel.UserSettings;
			_options = mainViewModel.Options;
			_downloadManager = mainViewModel.DownloadManager;
			_watermarkService = mainViewModel.WatermarkService;
			_applicationSettings = mainViewModel.ApplicationSettings;
			_analytics = mainViewModel.Analytics;

			Func<ITaskViewModel> creator = () => new PlaylistViewModel(ThumbnailTools.LoadThumbnailFromDisk(_thumbnailPath),
																		_downloadManager, _info, _selectionResult, 
																		_brandingFeature,  _userSettings, _options,
																		_watermarkService, _applicationSettings, _analytics);
			// The returned SiteID comes from parsing the URL, while the icon uses the stored
			// _info.SiteID.
			var siteInfo = UrlTools.GetSiteByUrl(_info.Url, false);
			return new PersistentDownloadInfoViewModel(mainViewModel, siteInfo.SiteID, CreateSiteIcon(_info.SiteID, _userSettings.HideAdultThumbs, _info.IsAdult) , _info.Title, _info.Url, creator, _queuePosition);
		}
	}
}
