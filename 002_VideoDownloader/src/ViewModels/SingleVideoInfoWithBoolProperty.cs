/*
 * Wraps one SingleVideoInfo for a list in which the user can tick videos. Checked and Size notify
 * the view on change, while title, URL, date, description, duration and view count are read
 * straight from the wrapped info without notification. Once OutputPath is set,
 * ShowDownloadedItemInFolder opens Explorer on the downloaded file or on its folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using Common.Commands;
using Common.ViewModels;
using FMDownloaderSDK;


namespace VideoDownloader.ViewModels
{
    public class SingleVideoInfoWithBoolProperty : ViewModelBase
    {
        public SingleVideoInfoWithBoolProperty(SingleVideoInfo info)
        {
            Info = info;
            // The path starts empty, so the show command does nothing until OutputPath is set.
            _outputPath = string.Empty;
        }

        /// <summary>
        /// The pass-through properties below read its fields on every get but never raise
        /// PropertyChanged.
        /// </summary>
        public SingleVideoInfo Info { get; }

        private bool _checked;
        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                {
                    return;
                }

                _checked = value;
                OnPropertyChanged("Checked");
            }
        }

        public string Name
        {
            get { return Info.m_title; }
        }

        public string Url
        {
            get { return Info.m_url; }
        }

        public DateTime CreationDate
        {
            get { return Info.m_date; }
        }

        public string Tooltip
        {
            get { return Info.m_description; }
        }

        public TimeSpan DurationTimeSpan
        {
            // m_duration is taken as seconds; for example, 3725 gives 1:02:05.
            get { return TimeSpan.FromSeconds(Info.m_duration); }
        }

        public Int32 Views
        {
            get { return Info.m_views; }
        }

        private double _size;
        public double Size
        {
            get { return _size; }
            set
            {
                if (_size == value)
                {
                    return;
                }

                _size = value;
                OnPropertyChanged("Size");
            }
        }

        private string _outputPath;
        /// <summary>
        /// Write-only; only ShowDownloadedItemInFolderExecute reads the stored value.
        /// </summary>
        public string OutputPath
        {
            set { _outputPath = value; }
        }

        private ICommand _showDownloadedItemInFolder;
        public ICommand ShowDownloadedItemInFolder
        {
            get
            {
                return _showDownloadedItemInFolder ?? (_showDownloadedItemInFolder = new DelegateCommand(ShowDownloadedItemInFolderExecute));
            }
        }

        private void ShowDownloadedItemInFolderExecute()
        {
            string args;
            // If the file is gone, explorer opens its folder instead. If the folder is gone too,
            // or the path has none yet, nothing happens.
            if (!File.Exists(_outputPath))
            {
                // Directory.Exists returns false for null, so an empty path ends at the return
                // below.
                string folder = string.IsNullOrEmpty(_outputPath) ? null : Path.GetDirectoryName(_outputPath);
                if (!Directory.Exists(folder))
                {
                    return;  
                }

                args = folder;
            }
            else
            {
                // The /select switch makes Explorer open the containing folder with this file
                // highlighted; the quotes keep a path with spaces as one argument.
                args = "/select, \"" + Path.GetFullPath(_outputPath) + "\"";
            }

            
            Process.Start("explorer.exe", args);
        }
    }
}
