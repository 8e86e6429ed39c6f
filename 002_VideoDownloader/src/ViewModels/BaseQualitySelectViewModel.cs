using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Common.Commands;
using Common.Features;
using Common.Tools;
using Common.ViewModels;
using GAnalytics;
using GAnalytics.Parameters.Events;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Models;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// Where a download goes: a folder and a name.
    /// </summary>
    public class OutputFile : ViewModelBase
    {
        private string _directory;

        public string Directory
        {
            get { return _directory; }
            set
            {
                if (value == _directory) return;
                _directory = value;
                OnPropertyChanged("Directory");
            }
        }

        public string FileName { get; set; }
    }

    /// <summary>
    /// What the pickers of a video and of a playlist share: the action (download, download the
    /// audio, convert, extract the audio) with its conversion, the output folder and name, the
    /// size estimate, and closing with the result. The option flags are the action as radio
    /// buttons show it. A premium conversion format asks the premium conversion offer, and goes
    /// back when the offer ends unpaid (to the plain download when no format was chosen before).
    /// </summary>
    public abstract class BaseQualitySelectViewModel : ViewModelBase
    {
        protected readonly IUserSettings _settings;
        private readonly IMainModel _mainModel;
        private readonly AnalyticsCollectorBase _conversionFormatAnalyticsCollector;
        private readonly IBusinessFeature _premiumConvertionFeature;
        private TaskAction _selectedAction = TaskAction.OnlyDownload;
        private ConversionType _selectedConversionType;
        private double _estimatedVideoSize;
        private double _availableFreeSpace;
        // Kept as an object, so that the pickers load where WPF doesn't run (the tests under Mono).
        private object _convertFileSizeBrush;
        private ICommand _downloadCommand;
        private ICommand _requestClose;

        protected BaseQualitySelectViewModel(IMainModel mainModel, IUserSettings settings,
            AnalyticsCollectorBase conversionFormatAnalyticsCollector, IBusinessFeature premiumConvertionFeature)
        {
            _mainModel = mainModel;
            _settings = settings;
            _conversionFormatAnalyticsCollector = conversionFormatAnalyticsCollector;
            _premiumConvertionFeature = premiumConvertionFeature;
            OutputFile = new OutputFile();
        }

        /// <summary>
        /// Raised with the result when the picker closes; null when the user cancels.
        /// </summary>
        public event Action<AbstractSelectionResult> Closed;

        public OutputFile OutputFile { get; }

        public bool IsAudioLinkAvailable { get; protected set; }

        public bool NeedToExportToiTunes { get; set; }

        /// <summary>
        /// The view closes because the picker asked it to, not because the user closed it.
        /// </summary>
        public bool IsClosedByRequest { get; private set; }

        public TaskAction SelectedAction
        {
            get { return _selectedAction; }
            set
            {
                if (value == _selectedAction) return;
                _selectedAction = value;
                OnPropertyChanged("SelectedAction");
                OnPropertyChanged("OnlyDownloadOption");
                OnPropertyChanged("DownloadAudioOption");
                OnPropertyChanged("ConvertOption");
                OnPropertyChanged("ExtractAudioOption");
                UpdateCollection();
                UpdateEstimatedVideoSize();
            }
        }

        public bool OnlyDownloadOption
        {
            get { return SelectedAction == TaskAction.OnlyDownload; }
            set { if (value) SelectedAction = TaskAction.OnlyDownload; }
        }

        public bool DownloadAudioOption
        {
            get { return SelectedAction == TaskAction.DownloadAudio; }
            set { if (value) SelectedAction = TaskAction.DownloadAudio; }
        }

        public bool ConvertOption
        {
            get { return SelectedAction == TaskAction.Convert || SelectedAction == TaskAction.ConvertAndExport; }
            set { if (value) SelectedAction = TaskAction.Convert; }
        }

        public bool ExtractAudioOption
        {
            get { return SelectedAction == TaskAction.ExtractAudio; }
            set { if (value) SelectedAction = TaskAction.ExtractAudio; }
        }

        public ConversionType SelectedConversionType
        {
            get { return _selectedConversionType; }
            set
            {
                if (value == _selectedConversionType) return;
                var previous = _selectedConversionType;
                _selectedConversionType = value;
                OnPropertyChanged("SelectedConversionType");
                _conversionFormatAnalyticsCollector?.Send(new EventHit("Conversion format", value.ToString()));
                if (value != ConversionType.None && _premiumConvertionFeature.IsApplicable())
                {
                    _mainModel.ShowPremiumConversionOffer(value.ToString(), () =>
                    {
                        SelectedConversionType = previous;
                        // A conversion to no format ends in "Converter problem": the plain
                        // download is the choice that works then.
                        if (previous == ConversionType.None && ConvertOption) SelectedAction = TaskAction.OnlyDownload;
                    });
                }
                UpdateCollection();
                UpdateEstimatedVideoSize();
            }
        }

        /// <summary>
        /// Kilobytes.
        /// </summary>
        public double EstimatedVideoSize
        {
            get { return _estimatedVideoSize; }
            set
            {
                if (value.Equals(_estimatedVideoSize)) return;
                _estimatedVideoSize = value;
                OnPropertyChanged("EstimatedVideoSize");
            }
        }

        /// <summary>
        /// Kilobytes.
        /// </summary>
        public double AvailableFreeSpace
        {
            get { return _availableFreeSpace; }
            set
            {
                if (value.Equals(_availableFreeSpace)) return;
                _availableFreeSpace = value;
                OnPropertyChanged("AvailableFreeSpace");
            }
        }

        public Brush ConvertFileSizeBrush
        {
            get { return (Brush)_convertFileSizeBrush; }
            set
            {
                _convertFileSizeBrush = value;
                OnPropertyChanged("ConvertFileSizeBrush");
            }
        }

        public ICommand DownloadCommand
        {
            get { return _downloadCommand ?? (_downloadCommand = new DelegateCommand(DownloadExecute, () => !IsNothingSelect() && DownloadCanExecute())); }
        }

        /// <summary>
        /// Closes the picker with the result given (null: cancelled).
        /// </summary>
        public ICommand RequestClose
        {
            get { return _requestClose ?? (_requestClose = new DelegateCommand<AbstractSelectionResult>(result => Closed?.Invoke(result))); }
        }

        public abstract bool IsSingleVideo();
        protected abstract void FillSizes();
        protected abstract void UpdateBrushes();
        protected abstract void UpdateEstimatedVideoSize();
        protected abstract void DownloadExecute();
        protected abstract bool DownloadCanExecute();
        protected abstract bool IsNothingSelect();
        protected abstract void UpdateCollection();

        protected void SetOutputName(string name)
        {
            OutputFile.FileName = FilenameTools.RemoveInvalidCharsFromFileName(name);
        }

        /// <summary>
        /// The folder last used for this kind of file.
        /// </summary>
        protected void InitializeOutputFiles()
        {
            OutputFile.Directory = LastFolders().FirstOrDefault() ?? Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
        }

        /// <summary>
        /// The action and conversion of the last download; an action this picker does not offer
        /// is a plain download.
        /// </summary>
        protected void SetLastActionAndConversion()
        {
            var last = _settings.LastSelectedAction;
            _selectedConversionType = _settings.LastSelectedConversion;
            SelectedAction = last == TaskAction.DownloadAudio || last == TaskAction.Convert || last == TaskAction.ConvertAndExport || last == TaskAction.ExtractAudio
                ? last
                : TaskAction.OnlyDownload;
        }

        /// <summary>
        /// Remembers the action, the conversion and the folder, first in its list.
        /// </summary>
        protected void SaveTypeAndFolders()
        {
            _settings.LastSelectedAction = SelectedAction;
            _settings.LastSelectedConversion = SelectedConversionType;
            var folders = LastFolders();
            folders.Remove(OutputFile.Directory);
            folders.Insert(0, OutputFile.Directory);
            _settings.SaveToRegistry();
        }

        protected void SetViewClosedByRequest()
        {
            IsClosedByRequest = true;
        }

        private List<string> LastFolders()
        {
            return SelectedAction == TaskAction.DownloadAudio || SelectedAction == TaskAction.ExtractAudio
                ? _settings.LastSelectedAudioFolders
                : _settings.LastSelectedVideoFolders;
        }
    }
}
