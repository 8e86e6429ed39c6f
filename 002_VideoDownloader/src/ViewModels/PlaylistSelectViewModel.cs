/*
 * Backs a playlist selection window. It turns a playlist, a list of playlists or a user channel
 * into one flat ListVideoInfo and wraps each video in a checkable item. It then splits the items
 * into videos still to download and videos whose files already sit in the output subfolder. The
 * constructor builds this state in a fixed order; after that, checkbox, collection and quality
 * changes feed back into the tri-state select-all flag, the selected-count text and a free-space
 * estimate. Pending videos are shown in pages of 100 once more than 200 are pending. On download
 * it may first run a premium wizard, then builds a PlaylistSelectionResult from the checked items,
 * sends statistics and analytics, remembers the folder for this playlist id and closes.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Media;
using Analytics;
using Analytics.Events.FVD;
using Common.Commands;
using Common.Extensions;
using Common.Features;
using Common.Statistics;
using Common.Tools;
using FMDownloaderSDK;
using RalsaBex;
using GAnalytics;
using Monetization.Wizards;
using Monetization.Wizards.Downloader;
using Ninject;
using VideoDownloader.Enums;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Models;
using VideoDownloader.Monetization;
using VideoDownloader.Services;
using VideoDownloader.Settings;
using VideoDownloader.Converters;
using SizeConverter = VideoDownloader.Converters.SizeConverter;
using Common;

#endregion

namespace VideoDownloader.ViewModels
{
    public class PlaylistSelectViewModel : BaseQualitySelectViewModel
    {
        /// <summary>
        /// Number of pending items added to the visible list per page, both for the first page and
        /// for each ShowAnotherNVideosCommand click.
        /// </summary>
        private const int ToDownloadItemsPortionSize = 100;
        /// <summary>
        /// Paging starts only when more than this many items are pending: with 200 or fewer, all
        /// are shown at once, while 201 shows just the first 100 plus the More button.
        /// </summary>
        private const int MaxItemsBeforeMore = 200;
        /// <summary>
        /// Brush that UpdateBrushes applies to the size text while free space is sufficient;
        /// _redBrush is used while NotEnoughFreeSpacePropsVisibility is true.
        /// </summary>
        private readonly Brush _greenBrush = new SolidColorBrush(Color.FromRgb(0x6D, 0x8F, 0x1E));
        private readonly Brush _redBrush = new SolidColorBrush(Color.FromRgb(0xBE, 0x28, 0x05));
        private readonly string _buttonType;
        private readonly IPlaylistXmlReader _reader;
        private readonly IUserSettings _userSettings;
        private readonly Analytics.IAnalytics _analytics;
        private readonly IVideoDurationConstraint _videoDurationConstraint;
        private readonly IPremiumPackSellingWizardFactory _premiumPackSellingWizardFactory;
        private readonly ApplicationSettings _applicationSettings;
        /// <summary>
        /// Flat playlist built in the constructor from whichever input type was given; its
        /// m_videoID keys the remembered output folder and its descriptive fields are copied into
        /// each result.
        /// </summary>
        private readonly ListVideoInfo _originalListVideoInfo;
        /// <summary>
        /// One checkable wrapper per video of _originalListVideoInfo, in source order; the
        /// collections hold these same instances, each in either AlreadyDownloadedTracksCollection
        /// or _allNotDownloadedVideos. The initializer is replaced in the constructor.
        /// </summary>
        private readonly List<SingleVideoInfoWithBoolProperty> _preparedSingleVideoInfos =
            new List<SingleVideoInfoWithBoolProperty>();

        private ObservableCollection<SingleVideoInfoWithBoolProperty> _alreadyDownloadedTracksCollection;
        private ObservableCollection<SingleVideoInfoWithBoolProperty> _availableToDownloadTracksCollection;
        private bool _alreadyDownloadedTracksCollectionVisibility;
        private int _earlyDownloadedVideos;
        /// <summary>
        /// Tri-state select-all value computed by UpdateCommonCheckBoxState: true or false when
        /// every considered item matches, null when they are mixed.
        /// </summary>
        private bool? _isAllChecked;
        /// <summary>
        /// Set while CheckAllExecute loops, so each item's PropertyChanged does not recompute the
        /// select-all state mid-loop; it is recomputed once at the end.
        /// </summary>
        private bool _isCheckAllExecuting;
        private string _notEnoughFreeSpaceProps;
        private bool _notEnoughFreeSpacePropsVisibility;
        private ObservableCollection<IQualitySelectComboboxItemViewModel> _qualities;
        private IQualitySelectComboboxItemViewModel _selectedQuality;
        private SingleVideoInfoWithBoolProperty _selectedItemInFirstCollection;
        private SingleVideoInfoWithBoolProperty _selectedItemInSecondCollection;
        private ICommand _checkAllCommand;
        private ICommand _hideListCommand;
        private ICommand _openOnYoutubeCommand;
        private ICommand _selectAllCommand;
        private ICommand _selectNoneCommand;
        private ICommand _showAnotherNVideosCommand;
        private ICommand _showListCommand;
        private ICommand _sortByDateCommand;
        private ICommand _sortByDurationCommand;
        private ICommand _sortByNameCommand;
        private ICommand _sortByViewsCommand;

        /// <summary>
        /// Every pending item, including those on pages not shown yet;
        /// AvailableToDownloadTracksCollection holds a prefix of this list that grows page by page.
        /// </summary>
        private List<SingleVideoInfoWithBoolProperty> _allNotDownloadedVideos;
        /// <summary>
        /// Zero-based index of the last page added to the visible list; advanced by
        /// GetNextItemsToDownload.
        /// </summary>
        private int _portionNumber;
        private bool _showMoreButtonVisible;

        public PlaylistSelectViewModel(AbstractInfo originalListVideoInfo,
            IMainModel mainModel,
            IUserSettings settings,
            ObservableCollection<IQualitySelectComboboxItemViewModel> qualities,
            IPlaylistXmlReader reader,
            string buttonType,
            AnalyticsCollectorBase conversionFormatAnalyticsCollector,
            IBusinessFeature premiumConvertionFeature,
            IUserSettings userSettings,
            Analytics.IAnalytics analytics,
            IVideoDurationConstraint videoDurationConstraint,
            IPremiumPackSellingWizardFactory premiumPackSellingWizardFactory,
            ApplicationSettings applicationSettings)
            : base(mainModel, settings, conversionFormatAnalyticsCollector, premiumConvertionFeature)
        {
            _reader = reader;
            _buttonType = buttonType;
            _userSettings = userSettings;
            _applicationSettings = applicationSettings;
            _videoDurationConstraint = videoDurationConstraint;
            _premiumPackSellingWizardFactory = premiumPackSellingWizardFactory;
            _analytics = analytics;

            // Lists of playlists and channels are flattened into a single ListVideoInfo so the
            // rest of the class handles one shape; any other type is cast directly and must be a
            // ListVideoInfo.
            if (originalListVideoInfo is ListListVideoInfo)
            {
                _originalListVideoInfo = ConvertListOfPlaylistsToPlaylist((ListListVideoInfo)originalListVideoInfo);
            }
            else if (originalListVideoInfo is UserChannelInfo)
            {
                _originalListVideoInfo = ConvertChannelToPlaylist((UserChannelInfo)originalListVideoInfo);
            }
            else
            {
                _originalListVideoInfo = (ListVideoInfo)originalListVideoInfo;
            }

            // Wrappers are created once here; folder checks and paging later place these same
            // objects into lists rather than creating new ones.
            _preparedSingleVideoInfos =
                new List<SingleVideoInfoWithBoolProperty>(
                    _originalListVideoInfo.m_videoInfo.Select(i => new SingleVideoInfoWithBoolProperty(i)));

            Qualities = qualities;

            // Title comes from the original argument, not the flattened copy; a null title becomes
            // an empty string before it is used as the output name, which also names the subfolder
            // that CreateCollections scans.
            Title = string.IsNullOrEmpty(originalListVideoInfo.m_title) ? string.Empty : originalListVideoInfo.m_title;
            SetOutputName(Title);
            InitializeOutputFiles();
            IsAudioLinkAvailable = HaveAudioLinks();

            var qualityFromSettings = settings.LastSelectedPlaylistQuality;
            // Picks the last quality matching the saved setting and falls back to the first entry,
            // so an empty qualities collection with no match makes the indexer throw. The field is
            // set directly because the SelectedQuality setter would save the setting and call
            // FillSizes, which iterates collections that do not exist yet.
            _selectedQuality = Qualities.LastOrDefault(model => model.Quality == qualityFromSettings)
                               ?? Qualities[0];

            // Must run before CreateCollections: it may switch OutputFile.Directory to the folder
            // this playlist was downloaded to earlier, and the collections are split by looking
            // for files in that folder.
            SetOutputFolderIfPlaylistWasDownloaded();
            CreateCollections();
            SetLastActionAndConversion();

            // An extract-audio action restored from earlier settings is replaced by plain
            // download, with the three option flags set to match; GetOutputType has no branch for
            // ExtractAudio.
            if (SelectedAction == TaskAction.ExtractAudio)
            {
                SelectedAction = TaskAction.OnlyDownload;
                ConvertOption = false;
                ExtractAudioOption = false;
                OnlyDownloadOption = true;
            }

            // Sizes depend on the quality and action chosen above, so they are filled only after
            // both are known.
            FillSizesExecute();

            // Initial count of already-downloaded items; later changes are tracked by
            // SecondListCollectionChanged.
            EarlyDownloadedVideos = AlreadyDownloadedTracksCollection.Count;

            // Handlers are attached after the collections are filled, so building them raises no
            // AllTracksNumber or size updates.
            AlreadyDownloadedTracksCollection.CollectionChanged += SecondListCollectionChanged;
            AvailableToDownloadTracksCollection.CollectionChanged += FirstListCollectionChanged;

            // Every prepared item is watched, including items on pages not shown yet, so a change
            // on any item updates the selected count, the size estimate and the select-all flag.
            foreach (var preparedSingleVideoInfo in _preparedSingleVideoInfos)
            {
                preparedSingleVideoInfo.PropertyChanged += DataPropertyChanged;
            }

            // Checks every visible pending item; the already-downloaded list starts hidden, so
            // CheckAllExecute leaves its items as they are.
            SelectAllCommand.Execute(null);
            UpdateCommonCheckBoxState();
        }

        /// <summary>
        /// Each command property creates its DelegateCommand on first access and returns that same
        /// instance afterwards.
        /// </summary>
        public ICommand OpenOnYoutubeCommand
        {
            get
            {
                return _openOnYoutubeCommand ??
                       (_openOnYoutubeCommand = new DelegateCommand<SingleVideoInfoWithBoolProperty>(OpenOnYoutubeCommandExecute));
            }
        }

        public ICommand CheckAllCommand
        {
            get
            {
                return _checkAllCommand ??
                       (_checkAllCommand = new DelegateCommand<bool>(CheckAllExecute));
            }
        }

        public ICommand HideListCommand
        {
            get { return _hideListCommand ?? (_hideListCommand = new DelegateCommand(HideListCommandExecute)); }
        }

        public ICommand ShowListCommand
        {
            get { return _showListCommand ?? (_showListCommand = new DelegateCommand(ShowListCommandExecute)); }
        }

        public ICommand SortByDateCommand
        {
            get
            {
                return _sortByDateCommand ??
                       (_sortByDateCommand = new DelegateCommand<string>(SortByDateCommandExecute));
            }
        }

        public ICommand SortByNameCommand
        {
            get
            {
                return _sortByNameCommand ??
                       (_sortByNameCommand = new DelegateCommand<string>(SortByNameCommandExecute));
            }
        }

        public ICommand SortByDurationCommand
        {
            get
            {
                return _sortByDurationCommand ??
                       (_sortByDurationCommand = new DelegateCommand<string>(SortByDurationCommandExecute));
            }
        }

        public ICommand SortByViewsCommand
        {
            get
            {
                return _sortByViewsCommand ??
                       (_sortByViewsCommand = new DelegateCommand<string>(SortByViewsCommandExecute));
            }
        }

        public ICommand SelectAllCommand
        {
            get
            {
                return _selectAllCommand ??
                       (_selectAllCommand = new DelegateCommand(SelectAllCommandExecute, SelectAllCommandCanExecute));
            }
        }

        public ICommand SelectNoneCommand
        {
            get
            {
                return _selectNoneCommand ??
                       (_selectNoneCommand = new DelegateCommand(SelectNoneCommandExecute, SelectNoneCommandCanExecute));
            }
        }

        public ICommand ShowAnotherNVideosCommand
        {
            get
            {
                return _showAnotherNVideosCommand ??
                       (_showAnotherNVideosCommand = new DelegateCommand(ShowAnotherNVideosCommandExecute));
            }
        }

        /// <summary>
        /// Opens the video URL through Process.Start with the shell's default handler; items
        /// without a URL are ignored.
        /// </summary>
        private void OpenOnYoutubeCommandExecute(SingleVideoInfoWithBoolProperty selectedData)
        {
            if (string.IsNullOrEmpty(selectedData.Url))
            {
                return;
            }

            Process.Start(selectedData.Url);
        }

        /// <summary>
        /// The sort commands take the name of the list to sort as their parameter; any value other
        /// than the two known names does nothing.
        /// </summary>
        private void SortByDateCommandExecute(string list)
        {
            switch (list)
            {
                case "AvailableToDownloadCollection":
                    AvailableToDownloadTracksCollection.Sort(data => data.CreationDate);
                    break;
                case "AlreadyDownloadedCollection":
                    AlreadyDownloadedTracksCollection.Sort(data => data.CreationDate);
                    break;
            }
        }

        private void SortByNameCommandExecute(string list)
        {
            switch (list)
            {
                case "AvailableToDownloadCollection":
                    AvailableToDownloadTracksCollection.Sort(data => data.Name);
                    break;
                case "AlreadyDownloadedCollection":
                    AlreadyDownloadedTracksCollection.Sort(data => data.Name);
                    break;
            }
        }

        private void SortByDurationCommandExecute(string list)
        {
            switch (list)
            {
                case "AvailableToDownloadCollection":
                    AvailableToDownloadTracksCollection.Sort(data => data.DurationTimeSpan);
                    break;
                case "AlreadyDownloadedCollection":
                    AlreadyDownloadedTracksCollection.Sort(data => data.DurationTimeSpan);
                    break;
            }
        }

        private void SortByViewsCommandExecute(string list)
        {
            switch (list)
            {
                case "AvailableToDownloadCollection":
                    // Views are negated as the sort key so the most viewed videos come first.
                    AvailableToDownloadTracksCollection.Sort(data => -data.Views);
                    break;
                case "AlreadyDownloadedCollection":
                    AlreadyDownloadedTracksCollection.Sort(data => -data.Views);
                    break;
            }
        }

        /// <summary>
        /// Enabled while some considered item is unchecked; already-downloaded items count only
        /// while that list is visible, matching the items CheckAllExecute changes.
        /// </summary>
        private bool SelectAllCommandCanExecute()
        {
            return AvailableToDownloadTracksCollection.Any(data => !data.Checked) ||
                   (AlreadyDownloadedTracksCollectionVisibility && AlreadyDownloadedTracksCollection.Any(data => !data.Checked));
        }

        private void SelectAllCommandExecute()
        {
            CheckAllExecute(true);
        }

        /// <summary>
        /// Mirror of SelectAllCommandCanExecute: enabled while any considered item is checked.
        /// </summary>
        private bool SelectNoneCommandCanExecute()
        {
            return AvailableToDownloadTracksCollection.Any(data => data.Checked) ||
                   (AlreadyDownloadedTracksCollectionVisibility && AlreadyDownloadedTracksCollection.Any(data => data.Checked));
        }

        private void SelectNoneCommandExecute()
        {
            CheckAllExecute(false);
        }

        /// <summary>
        /// Appends the next page of pending items. If select-all was on, the new rows are checked
        /// as well so the flag stays true. Sizes are then recomputed for every row, including the
        /// new ones.
        /// </summary>
        private void ShowAnotherNVideosCommandExecute()
        {
            foreach (var singleVideoInfoWithBoolProperty in GetNextItemsToDownload())
            {
                AvailableToDownloadTracksCollection.Add(singleVideoInfoWithBoolProperty);
            }

            if (IsAllChecked == true)
            {
                CheckAllCommand.Execute(true);
            }

            FillSizes();
        }

        private void ShowListCommandExecute()
        {
            AlreadyDownloadedTracksCollectionVisibility = true;
        }

        /// <summary>
        /// Hiding the list also unchecks its items, because CreateListVideoInfo and
        /// DownloadCanExecute include checked already-downloaded items whether or not the list is
        /// visible.
        /// </summary>
        private void HideListCommandExecute()
        {
            AlreadyDownloadedTracksCollectionVisibility = false;
            foreach (var singleVideoInfoWithBoolProperty in AlreadyDownloadedTracksCollection)
            {
                singleVideoInfoWithBoolProperty.Checked = false;
            }
        }

        /// <summary>
        /// Sets every visible pending item, and the already-downloaded items only while that list
        /// is shown. Each assignment still raises SelectedTracksNumber and a size update through
        /// DataPropertyChanged; only the select-all recomputation is deferred to the end.
        /// </summary>
        private void CheckAllExecute(bool isChecked)
        {
            _isCheckAllExecuting = true;
            foreach (var singleVideoInfoWithBoolProperty in AvailableToDownloadTracksCollection)
            {
                singleVideoInfoWithBoolProperty.Checked = isChecked;
            }

            if (AlreadyDownloadedTracksCollectionVisibility)
            {
                foreach (var singleVideoInfoWithBoolProperty in AlreadyDownloadedTracksCollection)
                {
                    singleVideoInfoWithBoolProperty.Checked = isChecked;
                }
            }

            _isCheckAllExecuting = false;
            UpdateCommonCheckBoxState();
        }

        public string NotEnoughFreeSpaceProps
        {
            get { return _notEnoughFreeSpaceProps; }
            set
            {
                if (_notEnoughFreeSpaceProps == value)
                {
                    return;
                }

                _notEnoughFreeSpaceProps = value;
                OnPropertyChanged("NotEnoughFreeSpaceProps");
            }
        }

        public bool NotEnoughFreeSpacePropsVisibility
        {
            get { return _notEnoughFreeSpacePropsVisibility; }
            set
            {
                if (_notEnoughFreeSpacePropsVisibility == value)
                {
                    return;
                }

                _notEnoughFreeSpacePropsVisibility = value;
                OnPropertyChanged("NotEnoughFreeSpacePropsVisibility");
            }
        }

        public SingleVideoInfoWithBoolProperty SelectedItemInSecondCollection
        {
            get { return _selectedItemInSecondCollection; }
            set
            {
                if (_selectedItemInSecondCollection == value)
                {
                    return;
                }

                _selectedItemInSecondCollection = value;
                OnPropertyChanged("SelectedItemInSecondCollection");
            }
        }

        public SingleVideoInfoWithBoolProperty SelectedItemInFirstCollection
        {
            get { return _selectedItemInFirstCollection; }
            set
            {
                if (_selectedItemInFirstCollection == value)
                {
                    return;
                }

                _selectedItemInFirstCollection = value;
                OnPropertyChanged("SelectedItemInFirstCollection");
            }
        }

        /// <summary>
        /// Visibility decides which items UpdateCommonCheckBoxState considers, so the tri-state
        /// flag is recomputed on each change.
        /// </summary>
        public bool AlreadyDownloadedTracksCollectionVisibility
        {
            get { return _alreadyDownloadedTracksCollectionVisibility; }
            set
            {
                if (_alreadyDownloadedTracksCollectionVisibility == value)
                {
                    return;
                }

                _alreadyDownloadedTracksCollectionVisibility = value;
                OnPropertyChanged("AlreadyDownloadedTracksCollectionVisibility");
                UpdateCommonCheckBoxState();
            }
        }

        public int EarlyDownloadedVideos
        {
            get { return _earlyDownloadedVideos; }
            set
            {
                if (_earlyDownloadedVideos == value)
                {
                    return;
                }

                _earlyDownloadedVideos = value;
                OnPropertyChanged("EarlyDownloadedVideos");
            }
        }

        public ObservableCollection<SingleVideoInfoWithBoolProperty> AvailableToDownloadTracksCollection
        {
            get { return _availableToDownloadTracksCollection; }
            set
            {
                if (_availableToDownloadTracksCollection == value)
                {
                    return;
                }

                _availableToDownloadTracksCollection = value;
                OnPropertyChanged("AvailableToDownloadTracksCollection");
            }
        }

        public ObservableCollection<SingleVideoInfoWithBoolProperty> AlreadyDownloadedTracksCollection
        {
            get { return _alreadyDownloadedTracksCollection; }
            set
            {
                if (_alreadyDownloadedTracksCollection == value)
                {
                    return;
                }

                _alreadyDownloadedTracksCollection = value;
                OnPropertyChanged("AlreadyDownloadedTracksCollection");
            }
        }

        public ObservableCollection<IQualitySelectComboboxItemViewModel> Qualities
        {
            get { return _qualities; }
            set
            {
                if (_qualities == value)
                {
                    return;
                }

                _qualities = value;
                OnPropertyChanged("Qualities");
            }
        }

        /// <summary>
        /// Choosing a quality saves it as the last playlist quality, then recomputes per-item sizes
        /// and the total estimate, since both depend on quality.
        /// </summary>
        public IQualitySelectComboboxItemViewModel SelectedQuality
        {
            get { return _selectedQuality; }
            set
            {
                if (_selectedQuality == value)
                {
                    return;
                }

                _selectedQuality = value;
                _settings.LastSelectedPlaylistQuality = _selectedQuality.Quality;
                OnPropertyChanged("SelectedQuality");
                FillSizes();
                UpdateEstimatedVideoSize();
            }
        }

        /// <summary>
        /// Counts checked items in both lists, including the hidden one. A count above one uses the
        /// plural DorteTra text, while 0 and 1 use the singular, so 0 is shown with DorteTra.Video.
        /// </summary>
        public string SelectedTracksNumber
        {
            get
            {
                var count = AvailableToDownloadTracksCollection.Count(data => data.Checked);
                count += AlreadyDownloadedTracksCollection.Count(data => data.Checked);
                return count > 1
                    ? string.Format("{0} {1}", count, DorteTra.Videos)
                    : string.Format("{0} {1}", count, DorteTra.Video);
            }
        }

        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set
            {
                if (_isAllChecked == value)
                {
                    return;
                }

                _isAllChecked = value;
                OnPropertyChanged("IsAllChecked");
            }
        }

        /// <summary>
        /// Pending items plus already-downloaded ones, so pages not shown yet are included: with
        /// 450 pending and 5 downloaded it reports 455 while only 100 pending rows are visible.
        /// </summary>
        public string AllTracksNumber
        {
            get
            {
                return string.Format(DorteTra.WndTitleTotalVideos,
                    _allNotDownloadedVideos.Count + _alreadyDownloadedTracksCollection.Count);
            }
        }

        /// <summary>
        /// Label for the paging button, formatted with the page size of 100.
        /// </summary>
        public string ShowNextNVideosText
        {
            get
            {
                return string.Format(DorteTra.BtnLblShowNVideos,
                    ToDownloadItemsPortionSize);
            }
        }

        public bool MoreButtonVisible
        {
            get
            {
                return _showMoreButtonVisible;
            }
            set
            {
                if (_showMoreButtonVisible == value)
                {
                    return;
                }

                _showMoreButtonVisible = value;
                OnPropertyChanged("MoreButtonVisible");
            }
        }

        public override bool IsSingleVideo()
        {
            return false;
        }

        /// <summary>
        /// Raised when rows are added to the visible pending list during paging; refreshes the
        /// total text and the size estimate.
        /// </summary>
        private void FirstListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("AllTracksNumber");
            UpdateEstimatedVideoSize();
        }

        /// <summary>
        /// Runs for any property change on a watched item, not only Checked; the select-all flag is
        /// skipped while CheckAllExecute is looping.
        /// </summary>
        private void DataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_isCheckAllExecuting)
            {
                UpdateCommonCheckBoxState();
            }

            OnPropertyChanged("SelectedTracksNumber");
            UpdateEstimatedVideoSize();
        }

        /// <summary>
        /// Keeps EarlyDownloadedVideos equal to the already-downloaded list's count whenever that
        /// list changes.
        /// </summary>
        private void SecondListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("AllTracksNumber");
            var alreadyDownloadedTracks = sender as ObservableCollection<SingleVideoInfoWithBoolProperty>;

            if (alreadyDownloadedTracks != null)
            {
                EarlyDownloadedVideos = alreadyDownloadedTracks.Count;
            }

            UpdateEstimatedVideoSize();
        }

        /// <summary>
        /// Concatenates the videos of each inner playlist, in order, into one list and copies the
        /// outer item's identity fields; a video that appears in several playlists is kept each
        /// time.
        /// </summary>
        private ListVideoInfo ConvertListOfPlaylistsToPlaylist(ListListVideoInfo originalListVideoInfo)
        {
            var listVideoInfo = new ListVideoInfo();
            foreach (var info in
                originalListVideoInfo.m_listInfo.SelectMany(info => info.m_videoInfo)
                )
            {
                listVideoInfo.m_videoInfo.Add(info);
            }

            SetPlaylistParameters(ref listVideoInfo, originalListVideoInfo);

            return listVideoInfo;
        }

        /// <summary>
        /// Channel videos live in a nested list, which is copied item by item before the channel's
        /// identity fields are applied.
        /// </summary>
        private ListVideoInfo ConvertChannelToPlaylist(UserChannelInfo originalListVideoInfo)
        {
            var listVideoInfo = new ListVideoInfo();
            foreach (var info in originalListVideoInfo.m_videoInfo.m_videoInfo)
            {
                listVideoInfo.m_videoInfo.Add(info);
            }

            SetPlaylistParameters(ref listVideoInfo, originalListVideoInfo);

            return listVideoInfo;
        }

        /// <summary>
        /// Copies url, title, thumbnail, site id, redirect url and video id from the source object
        /// onto the new playlist.
        /// </summary>
        private void SetPlaylistParameters(ref ListVideoInfo videoInfo, AbstractInfo originalListVideoInfo)
        {
            videoInfo.m_url = originalListVideoInfo.m_url;
            videoInfo.m_title = originalListVideoInfo.m_title;
            videoInfo.m_thumbnail = originalListVideoInfo.m_thumbnail;
            videoInfo.m_siteID = originalListVideoInfo.m_siteID;
            videoInfo.m_redirectUrl = originalListVideoInfo.m_redirectUrl;
            videoInfo.m_videoID = originalListVideoInfo.m_videoID;
        }

        /// <summary>
        /// Sets each row's Size from its duration using the current quality and action, in both
        /// lists; rows on pages not shown yet get sizes when their page is added and FillSizes
        /// runs.
        /// </summary>
        private void FillSizesExecute()
        {
            foreach (var availableTrack in AvailableToDownloadTracksCollection)
            {
                availableTrack.Size = CalcVideoSize(availableTrack.Info.m_duration);
            }

            foreach (var alreadyTrack in AlreadyDownloadedTracksCollection)
            {
                alreadyTrack.Size = CalcVideoSize(alreadyTrack.Info.m_duration);
            }
        }

        protected override void FillSizes()
        {
            FillSizesExecute();
        }

        /// <summary>
        /// Applies _redBrush while the not-enough-space text is visible, otherwise _greenBrush.
        /// </summary>
        protected override void UpdateBrushes()
        {
            ConvertFileSizeBrush = NotEnoughFreeSpacePropsVisibility ? _redBrush : _greenBrush;
        }

        /// <summary>
        /// Takes the first considered item as reference. If any visible pending item differs from
        /// it, or, while the already-downloaded list is shown, any of its items differs, the flag
        /// becomes null; otherwise the flag takes the reference value. Example: checked, checked,
        /// unchecked gives null; all unchecked gives false.
        /// </summary>
        public void UpdateCommonCheckBoxState()
        {
            var allCheckedState = GetCurrentState();

            if (AvailableToDownloadTracksCollection.Any(
                data => allCheckedState != data.Checked)
                )
            {
                IsAllChecked = null;
            }
            else if (!AlreadyDownloadedTracksCollectionVisibility)
            {
                IsAllChecked = allCheckedState;
            }
            else if (AlreadyDownloadedTracksCollection.Any(
                data => allCheckedState != data.Checked))
            {
                IsAllChecked = null;
            }
            else
            {
                IsAllChecked = allCheckedState;
            }
        }

        /// <summary>
        /// Reference value for the select-all flag: the first pending row, else the first
        /// already-downloaded row, else false when both lists are empty. When the visible list is
        /// empty, the hidden list's first row can become the reference.
        /// </summary>
        private bool GetCurrentState()
        {
            if (AvailableToDownloadTracksCollection.Count == 0)
            {
                return AlreadyDownloadedTracksCollection.Count > 0 && AlreadyDownloadedTracksCollection[0].Checked;
            }

            return AvailableToDownloadTracksCollection[0].Checked;
        }

        /// <summary>
        /// Sums the Size of checked rows in both lists, either of which may still be null, and asks
        /// FreeSpaceChecker whether the temp and output locations can hold that amount for the
        /// output subfolder. When one location is short, its available space is shown. Results not
        /// named in the switch leave the warning unchanged.
        /// </summary>
        protected override void UpdateEstimatedVideoSize()
        {
            double preEstimatedSize = 0;
            if (AvailableToDownloadTracksCollection != null)
            {
                preEstimatedSize += AvailableToDownloadTracksCollection.Where(data => data.Checked).Sum(data => data.Size);
            }

            if (AlreadyDownloadedTracksCollection != null)
            {
                preEstimatedSize += AlreadyDownloadedTracksCollection.Where(data => data.Checked).Sum(data => data.Size);
            }

            var freeSpaceChecker = new FreeSpaceChecker(Path.Combine(OutputFile.Directory, OutputFile.FileName), preEstimatedSize);

            var checkingResult = freeSpaceChecker.Check();
            // The displayed estimate is the checker's NecessarySpace, not the raw sum above.
            EstimatedVideoSize = freeSpaceChecker.NecessarySpace;

            switch (checkingResult)
            {
                case FreeSpaceCheckingResult.EnoughFreeSpace:
                    NotEnoughFreeSpacePropsVisibility = false;
                    break;
                case FreeSpaceCheckingResult.NoFreeSpaceOnTempPath:
                    NotEnoughFreeSpacePropsVisibility = true;
                    AvailableFreeSpace = freeSpaceChecker.FreeSpaceOnTempPath;
                    UpdateNotEnoughFreeSpaceProps(AvailableFreeSpace);
                    break;
                case FreeSpaceCheckingResult.NoFreeSpaceOnOutputPath:
                    NotEnoughFreeSpacePropsVisibility = true;
                    AvailableFreeSpace = freeSpaceChecker.FreeSpaceOnOutputPath;
                    UpdateNotEnoughFreeSpaceProps(AvailableFreeSpace);
                    break;
            }

            UpdateBrushes();
        }

        /// <summary>
        /// Formats the available space with SizeConverter into the DorteTra available-space label.
        /// </summary>
        private void UpdateNotEnoughFreeSpaceProps(double availableSpace)
        {
            NotEnoughFreeSpaceProps = string.Format(DorteTra.WndLblAvailableSpace,
                new SizeConverter().Convert(availableSpace, null, null, null));
        }

        /// <summary>
        /// Estimates one video's size from its duration and the selected quality; plain download
        /// estimates with no conversion, and any other action uses the selected conversion type. A
        /// new estimator is built for each call.
        /// </summary>
        private double CalcVideoSize(double duration)
        {
            var sizeEstimator = new OutputSizeEstimator(null);

            if (SelectedAction == TaskAction.OnlyDownload)
            {
                return sizeEstimator.DefaultVideoSize(new[] { duration }, SelectedQuality.Quality, ConversionType.None);
            }

            return sizeEstimator.DefaultVideoSize(new[] { duration }, SelectedQuality.Quality, SelectedConversionType);
        }

        /// <summary>
        /// The duration constraint looks only at checked rows of the pending list. When it applies,
        /// the premium wizard is started and the download begins from its Completed event instead
        /// of right away.
        /// </summary>
        protected override void DownloadExecute()
        {
            if (_videoDurationConstraint.NeedToShow(AvailableToDownloadTracksCollection.Where(videoInfo => videoInfo.Checked),
                videoInfo => videoInfo.DurationTimeSpan))
            {
                var premiumPackSellingWizard =
                    _premiumPackSellingWizardFactory.CreateInstance(FvdPremiumPackPurchaseFormSource.VideoDurationConstraint);
                premiumPackSellingWizard.Completed += StartDownload;
                premiumPackSellingWizard.StartWithBarrier();
                return;
            }

            StartDownload();
        }

        /// <summary>
        /// Builds the result and closes the window. Before closing it sends statistics, persists
        /// type and folders, and records this playlist's folder, so a later selection of the same
        /// playlist id starts in that folder.
        /// </summary>
        private void StartDownload()
        {
            // The audio option overrides the chosen quality with SoundOnly, which also leaves the
            // width and height reported below at zero.
            var selectedQuality = DownloadAudioOption
                                      ? PlaylistQuality.SoundOnly
                                      : _selectedQuality.Quality;

            var result = new PlaylistSelectionResult(
                _originalListVideoInfo,
                CreateListVideoInfo(),
                Path.Combine(OutputFile.Directory, OutputFile.FileName),
                GetOutputType(),
                SelectedAction,
                NeedToExportToiTunes,
                selectedQuality,
                Model.TaskParameter.PersistentParameters.NotPersistent);

            SetStatisticParametersAndSendMessage(result);

            SaveTypeAndFolders();
            _reader.AddPlaylistToPlaylistDictionary(_originalListVideoInfo.m_videoID, OutputFile.Directory);
            SetViewClosedByRequest();

            var isSoundOnly = selectedQuality == PlaylistQuality.SoundOnly;
            var width = 0;
            var height = 0;

            if (!isSoundOnly)
            {
                width = selectedQuality.GetVideoSize().Width;
                height = selectedQuality.GetVideoSize().Height;
            }

            // One playlist-level event: size is EstimatedVideoSize times 1024, and duration is the
            // sum over checked items, so checked items of 90 and 150 seconds give 00:04:00.
            _analytics.HandleEvent(new StartPlaylistDownloadEvent(width, height)
            {
                Format = selectedQuality.GetFormat(),
                Size = (long)(EstimatedVideoSize * 1024),
                Duration = TimeSpan.FromTicks(_preparedSingleVideoInfos
                    .Where(t => t.Checked)
                    .Sum(t => t.DurationTimeSpan.Ticks)).ToString(),
                CountVideo = _preparedSingleVideoInfos.Count(t => t.Checked)
            });

            width = isSoundOnly ? 0 : selectedQuality.GetVideoSize().Width;
            height = isSoundOnly ? 0 : selectedQuality.GetVideoSize().Height;

            // Then one StartDownloadEvent per checked item, carrying that item's own duration and
            // its size times 1024.
            _preparedSingleVideoInfos
                .Where(t => t.Checked)
                .ForEach(t =>
                    _analytics.HandleEvent(
                        new StartDownloadEvent(selectedQuality.GetFormat(), t.DurationTimeSpan.ToString(), width, height,
                            (long)(t.Size * 1024))));

            // The result is handed back through RequestClose only after all the side effects
            // above.
            RequestClose.Execute(result);
        }

        /// <summary>
        /// Download is allowed when any row in either list is checked, including rows of the hidden
        /// already-downloaded list.
        /// </summary>
        protected override bool DownloadCanExecute()
        {
            return (AvailableToDownloadTracksCollection.Any(item => item.Checked)
                || AlreadyDownloadedTracksCollection.Any(item => item.Checked));
        }

        /// <summary>
        /// Maps the action to an output type: plain download by playlist quality, both convert
        /// actions by conversion type, audio download to M4A, and anything else to Unknown.
        /// </summary>
        public OutputType GetOutputType()
        {
            switch (SelectedAction)
            {
                case TaskAction.OnlyDownload:
                    return OutputType.FromPlaylistQuality(_selectedQuality.Quality);
                case TaskAction.Convert:
                case TaskAction.ConvertAndExport:
                    return OutputType.FromConversionType(SelectedConversionType);
                case TaskAction.DownloadAudio:
                    return OutputType.M4A;
                default:
                    return OutputType.Unknown;
            }
        }

        /// <summary>
        /// Union keeps each item once, in order of first appearance with the visible pending list
        /// first. The result copies the playlist's descriptive fields but not m_videoID.
        /// </summary>
        public ListVideoInfo CreateListVideoInfo()
        {
            var checkedTracks = AvailableToDownloadTracksCollection
                .Union(AlreadyDownloadedTracksCollection)
                .Where(property => property.Checked)
                .Select(property => property.Info);

            return new ListVideoInfo
            {
                m_redirectUrl = _originalListVideoInfo.m_redirectUrl,
                m_siteID = _originalListVideoInfo.m_siteID,
                m_thumbnail = _originalListVideoInfo.m_thumbnail,
                m_title = _originalListVideoInfo.m_title,
                m_url = _originalListVideoInfo.m_url,
                m_videoInfo = checkedTracks.ToList()
            };
        }

        protected override bool IsNothingSelect()
        {
            return false;
        }

        /// <summary>
        /// A playlist without an id keeps the default output folder; otherwise the folder
        /// remembered for that id, if any, replaces it.
        /// </summary>
        private void SetOutputFolderIfPlaylistWasDownloaded()
        {
            if (string.IsNullOrEmpty(_originalListVideoInfo.m_videoID))
            {
                return;
            }

            var directory = GetDirectoryForDownloadedPlaylist(_originalListVideoInfo.m_videoID);
            if (!string.IsNullOrEmpty(directory))
            {
                OutputFile.Directory = directory;
            }
        }

        /// <summary>
        /// A missing entry and an empty stored directory both yield an empty string.
        /// </summary>
        private string GetDirectoryForDownloadedPlaylist(string id)
        {
            string directory;
            _reader.GetPlaylistDictionary().TryGetValue(id, out directory);
            return string.IsNullOrEmpty(directory) ? string.Empty : directory;
        }

        /// <summary>
        /// Looks in the playlist's subfolder, Directory combined with FileName, to sort items into
        /// downloaded and pending. It then shows all pending items, or only the first page plus the
        /// More button when more than 200 are pending.
        /// </summary>
        private void CreateCollections()
        {
            var fullFolder = Path.Combine(OutputFile.Directory, OutputFile.FileName);
            _alreadyDownloadedTracksCollection = new ObservableCollection<SingleVideoInfoWithBoolProperty>();
            _allNotDownloadedVideos = new List<SingleVideoInfoWithBoolProperty>();
            FillCollectionsFromFolder(fullFolder);

            IEnumerable<SingleVideoInfoWithBoolProperty> tmpCollection;
            if (_allNotDownloadedVideos.Count > MaxItemsBeforeMore)
            {
                tmpCollection = GetFirstItemsToDownload();
                MoreButtonVisible = true;
            }
            else
            {
                tmpCollection = _allNotDownloadedVideos;
            }

            _availableToDownloadTracksCollection = new ObservableCollection<SingleVideoInfoWithBoolProperty>(tmpCollection);
        }

        private IEnumerable<SingleVideoInfoWithBoolProperty> GetFirstItemsToDownload()
        {
            return _allNotDownloadedVideos.Take((_portionNumber + 1) * ToDownloadItemsPortionSize);
        }

        /// <summary>
        /// Advances the page, returns the next items of up to 100, and hides the button once this
        /// page reaches the end. With 450 pending, the clicks return items 100–199, 200–299,
        /// 300–399 and then 400–449; on that fourth click 500 &gt;= 450 hides the button.
        /// </summary>
        private IEnumerable<SingleVideoInfoWithBoolProperty> GetNextItemsToDownload()
        {
            ++_portionNumber;
            var skipCount = _portionNumber * ToDownloadItemsPortionSize;
            if (((_portionNumber + 1) * ToDownloadItemsPortionSize) >= _allNotDownloadedVideos.Count)
            {
                MoreButtonVisible = false;
            }

            return _allNotDownloadedVideos.Skip(skipCount).Take(ToDownloadItemsPortionSize);
        }

        /// <summary>
        /// A row counts as downloaded when a file with its sanitized name exists in the folder, and
        /// its OutputPath is set to that file. When the folder does not exist, every row is
        /// pending.
        /// </summary>
        private void FillCollectionsFromFolder(string fullFolder)
        {
            if (FolderExists(fullFolder))
            {
                foreach (SingleVideoInfoWithBoolProperty data in _preparedSingleVideoInfos)
                {
                    var path = FileNameInFolder(data.Name, fullFolder);
                    if (path != string.Empty)
                    {
                        data.OutputPath = path;
                        _alreadyDownloadedTracksCollection.Add(data);
                    }
                    else
                    {
                        _allNotDownloadedVideos.Add(data);
                    }
                }
            }
            else
            {
                _allNotDownloadedVideos.AddRange(_preparedSingleVideoInfos);
            }
        }

        private bool FolderExists(string folder)
        {
            return folder != null && Directory.Exists(folder);
        }

        protected override void UpdateCollection()
        {
            UpdateCollectionExecute();
        }

        /// <summary>
        /// Nothing is refreshed until a quality is chosen; after that, sizes and the select-all
        /// flag are recomputed.
        /// </summary>
        private void UpdateCollectionExecute()
        {
            if (SelectedQuality == null)
            {
                return;
            }

            FillSizes();
            UpdateCommonCheckBoxState();
        }

        /// <summary>
        /// Compares the sanitized title with each file name minus its last extension, taking the
        /// name after the last backslash. The greedy group keeps inner dots, so "My.Clip.mp4"
        /// yields "My.Clip". The comparison is exact and case-sensitive, and the full path of the
        /// first matching file is returned.
        /// </summary>
        private string FileNameInFolder(string title, string path)
        {
            string name = FilenameTools.RemoveInvalidCharsFromFileName(title);
            var files = Directory.GetFiles(path);

            foreach (var file in files)
            {
                var line = file.Split(new[] { '\\' });
                var name2 = Regex.Match(line[line.Length - 1], @"(.+)[.][a-zA-Z0-9]+");
                if (name2.Groups[1].ToString() == name)
                {
                    return file;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Sends one statistics message. Total videos are downloaded plus pending across all pages,
        /// and selected videos are the checked rows in both lists. One-click mode is sent as false
        /// and duration as -1.
        /// </summary>
        private void SetStatisticParametersAndSendMessage(PlaylistSelectionResult result)
        {
            var browserInfo = new BrowserInfo();
            var systemInfo = new SystemInfo();

            new FVDStatisticsCollectorBuilder(browserInfo, systemInfo, _userSettings, _applicationSettings)
                .AddToCollector(CollectorFieldNames.ButtonType, _buttonType)
                .AddToCollector(CollectorFieldNames.OneClickModeEnable, false)
                .AddToCollector(CollectorFieldNames.DownloadedVideosCount, _earlyDownloadedVideos)
                .AddToCollector(CollectorFieldNames.VideosCount,
                                _earlyDownloadedVideos + _allNotDownloadedVideos.Count)
                .AddToCollector(CollectorFieldNames.SelectedVideosCount,
                                _availableToDownloadTracksCollection.Count(
                                    property => property.Checked) +
                                _alreadyDownloadedTracksCollection.Count(property => property.Checked))
                .AddToCollector(CollectorFieldNames.Duration, -1)
                .SetPlaylistSelectionResult(result)
                .WithStatisticsSender(StatisticsSenders.Instance.Quality(_applicationSettings))
                .GetCollector().SendMessage();
        }

        /// <summary>
        /// True when no video has a null AudioLink; an empty video list also yields true.
        /// </summary>
        private bool HaveAudioLinks()
        {
            return _originalListVideoInfo.m_videoInfo.Find(i => i.AudioLink == null) == null;
        }
    }
}
