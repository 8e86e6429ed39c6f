/*
 * Wraps one download-history record for display in a WPF list. Its fields are exposed as read-only
 * properties, alongside bindable image and selection state and five lazily created commands. The
 * commands remove the record from the shared History, open the output file, reveal it in Explorer,
 * or open its URLs in the default browser. The thumbnail and site icon are computed in the
 * constructor and recomputed each time the user settings are saved, so toggling adult-thumbnail
 * hiding updates rows that already exist.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Common;
using Common.Commands;
using Common.DravotoDialogs;
using Common.ViewModels;
using FMDownloaderSDK;
using VideoDownloader.Enums;
using VideoDownloader.Model;
using VideoDownloader.Model.History;
using VideoDownloader.Properties;
using VideoDownloader.Settings;
using DravotoCommon = Common.DravotoCommon;

namespace VideoDownloader.ViewModels
{
    internal class HistoryItemViewModel : ViewModelBase
    {
        #region Fields
        private DelegateCommand _removeCommand;
        private DelegateCommand _playCommand;
        private DelegateCommand _showInFolderCommand;
        private DelegateCommand _showInBrowserCommand;

        private readonly HistoryItem _historyItem;
        private readonly IUserSettings _userSettings;

        private Bitmap _siteIcon;
        private BitmapSource _thumbnail;
        private System.Windows.Media.ImageSource _wpfThumbnail;
        private bool _selected;
        private ICommand _showPlaylistInBrowserCommand; 
        #endregion

        #region C-tor
        public HistoryItemViewModel(HistoryItem historyItem, IUserSettings userSettings)
        {
            // Only historyItem is checked, but userSettings must also be non-null because the
            // subscription below always dereferences it.
            if (historyItem == null) { throw new ArgumentNullException("historyItem"); }

            _historyItem = historyItem;
            _userSettings = userSettings;

            // Both fields must be assigned first because UpdateThumbnails reads the record and the
            // settings; the settings event then keeps the images current.
            UpdateThumbnails();
            _userSettings.SettingsSaved += OnUserSettingsSaved;
        }
        #endregion

        #region Low-level
        private void RemoveExecute()
        {
            // Removes the record from the shared History singleton; this method does not touch
            // this view model's own state.
            History.Instance.Remove(_historyItem);
        }

        private void PlayExecute()
        {
            string filePath = _historyItem.OutputPath;

            // A null, empty or whitespace path makes Play a silent no-op, with no dialog.
            if (string.IsNullOrWhiteSpace(filePath)) { return; }

            if (File.Exists(filePath))
            {
                try
                {
                    // Starting a file path goes through the shell association, so the file opens
                    // in whatever program is registered for its extension.
                    Process.Start(filePath);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // A Win32Exception here usually means no program is associated, so the user is
                    // offered the Open With dialog instead.
                    OpenAsDialog.ShowDialog(filePath);
                }
                catch (Exception)
                {
                    // Any other failure only shows a generic opening-error message.
                    DravotoDialog.Show(DravotoCommon.MsgTitleOpeningError, DravotoCommon.MsgTextOpeningError);
                }
            }
            else
            {
                DravotoDialog.Show(DravotoCommon.MsgTitleNoFile, DravotoCommon.MsgTextNoFile);
            }
        }

        private void ShowInFolderExecute()
        {
            string path = _historyItem.OutputPath;

            try
            {
                string param = null;

                if (File.Exists(path))
                {
                    // The /select switch opens the parent folder with the file highlighted, and
                    // the quotes keep spaces intact, e.g. C:\Videos\a b.mp4 becomes /select,
                    // "C:\Videos\a b.mp4".
                    param = "/select, \"" + Path.GetFullPath(path) + "\"";
                }
                else if (Directory.Exists(path))
                {
                    param = path;
                }
                else
                {
                    // Falls back to the containing folder when the file is gone. For a null path
                    // both Exists checks are false, so nothing is launched.
                    string directoryName = Path.GetDirectoryName(path);
                    if (Directory.Exists(directoryName))
                    {
                        param = directoryName;
                    }
                }

                if (!string.IsNullOrEmpty(param))
                {
                    // Any exception along the way, such as a malformed path in GetFullPath, is
                    // swallowed by the empty catch.
                    Process.Start("explorer.exe", param);
                }
            }
            catch { }
        }

        private void ShowInBrowserExecute()
        {
            string url = _historyItem.Url;

            if (string.IsNullOrWhiteSpace(url)) { return; }

            try
            {
                // Passing a URL to Process.Start opens it in the default browser, and failures are
                // ignored.
                Process.Start(url);
            }
            catch { }
        }

        private void ShowPlaylistInBrowserExecute()
        {
            string url = _historyItem.AnotherUrl;

            if (string.IsNullOrWhiteSpace(url)) { return; }

            try
            {
                Process.Start(url);
            }
            catch { }
        }

        private void UpdateThumbnails()
        {
            // The image is cleared either when adult thumbnails must be hidden or when the record
            // has no stored thumbnail.
            if ((IsAdult && _userSettings.HideAdultThumbs) || _historyItem.Thumbnail == null)
            {
                Thumbnail = null;
            }
            else
            {
                Thumbnail = _historyItem.Thumbnail;
            }

            if (IsAdult && _userSettings.HideAdultThumbs)
            {
                // Hidden adult items also get a generic private-video icon in place of the site
                // icon.
                SiteIcon = Resources.privateVideo;
            }
            else
            {
                SiteIcon = _historyItem.SiteId.GetSiteThumbnail();
            }
        }

        private void OnUserSettingsSaved(object sender, EventArgs e)
        {
            UpdateThumbnails();
        }
        #endregion

        #region HistoryItem
        public string Title { get { return _historyItem.Title; } }
        public string Url { get { return _historyItem.Url; } }
        public DateTime Time { get { return _historyItem.Time; } }
        public HistoryItem HistoryItem { get { return _historyItem; } }
        #endregion

        public SiteID SiteId { get { return _historyItem.SiteId; } }

        public TimeSpan Duration { get { return _historyItem.Duration; } }

        public double Size { get { return _historyItem.Size; } }

        public bool IsAdult { get { return _historyItem.IsAdult; } }

        public BitmapSource Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                // The comparison is by reference, so assigning the same object raises no
                // PropertyChanged.
                if (value == _thumbnail) return;
                _thumbnail = value;
                OnPropertyChanged("Thumbnail");
            }
        }

        public System.Windows.Media.ImageSource WpfThumbnail
        {
            get { return _wpfThumbnail; }
            set
            {
                if (value == _wpfThumbnail)
                    return;
                _wpfThumbnail = value;
                OnPropertyChanged("WpfThumbnail");
            }
        }

        public Bitmap SiteIcon
        {
            get
            {
                return _siteIcon;
            }
            set
            {
                if (value == _siteIcon) return;
                _siteIcon = value;
                OnPropertyChanged("SiteIcon");
            }
        }

        public bool IsSelected
        {
            get
            {
                return _selected;
            }
            set
            {
                // Skipping unchanged values avoids redundant change notifications when the list
                // re-applies selection.
                if (value == _selected) return;
                _selected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        #region Commands
        public ICommand RemoveCommand
        {
            // Created on first access and then cached, so bindings always receive the same command
            // instance.
            get { return _removeCommand ?? (_removeCommand = new DelegateCommand(RemoveExecute)); }
        }

        public ICommand PlayCommand
        {
            get { return _playCommand ?? (_playCommand = new DelegateCommand(PlayExecute)); }
        }

        public ICommand ShowInFolderCommand
        {
            get { return _showInFolderCommand ?? (_showInFolderCommand = new DelegateCommand(ShowInFolderExecute)); }
        }

        public ICommand ShowInBrowserCommand
        {
            get { return _showInBrowserCommand ?? (_showInBrowserCommand = new DelegateCommand(ShowInBrowserExecute)); }
        }

        public ICommand ShowPlaylistInBrowserCommand
        {
            get { return _showPlaylistInBrowserCommand ?? (_showPlaylistInBrowserCommand = new DelegateCommand(ShowPlaylistInBrowserExecute)); }
        }
        #endregion
    }
} 
