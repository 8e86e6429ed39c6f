using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Analytics;
using Common;
using Common.Commands;
using Common.Features;
using Common.Mediator;
using Common.Models.Packs;
using Common.Services;
using Common.Tools;
using Common.Tools.License;
using Common.ViewModels;
using FmHtmlParser;
using GAnalytics;
using GAnalytics.GAnalytics;
using Monetization.Payments;
using Monetization.Wizards;
using Monetization.Wizards.Downloader;
using NLog;
using RalsaBex;
using VideoDownloader.CustomControls;
using VideoDownloader.Enums;
using ViewModelMessage = RalsaBex.ViewModelMessage;
using VideoDownloader.Features;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.History;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Services;
using VideoDownloader.Models;
using VideoDownloader.Monetization;
using VideoDownloader.Monetization.Packs;
using VideoDownloader.Persistent;
using VideoDownloader.Services;
using VideoDownloader.Services.UpdateWindow;
using VideoDownloader.Settings;
using VideoDownloader.TaskManagers;
using VideoDownloader.ViewModels.CustomControls;
using Common.Advertising.Pages.ViewModel;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// The main window's view model: an address (typed, copied or sent by the browser plug-in)
    /// becomes a row that reads the page, the quality chosen in it a download in the queue; the
    /// windows and offers open from here, and closing keeps the unfinished downloads.
    /// </summary>
    public class MainViewModel : ViewModelBase, ISubscriber
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IMainModel _mainModel;
        private readonly AnalyticsCollectorBase _removeBrandingAnalyticsCollector;
        private readonly UsageStatisticsSitesSender _usageStatisticsSitesSender;
        private readonly IGAnalyticsCategorizedCollector _speedOptionsCollector;
        private readonly IBusinessFeature _popOnExitInFvdFeature;
        private readonly IBusinessFeature _premiumConversionFeature;
        private readonly IWebPayment _donationPayment;
        private readonly IPack _superSalePack;
        private readonly ILicenseManager _premiumPackLicenseManager;
        private readonly ILicenseManager _superSalePackLicenseManager;
        private readonly IFvdSuperSalePackStateMachine _superSalePackStateMachine;
        private readonly IRemoveBrandingEmergenceDeterminator _removeBrandingEmergenceDeterminator;
        private readonly PaidFunctionalityAttentionPopupPresenter _removeBrandingAttentionPopupPresenter;
        private readonly IUrlOpener _urlOpener;
        private readonly INewUserChecker _newUserChecker;
        private readonly IUpdateWindowRoutine _updateWindowRoutine;
        private readonly IPremiumPackSellingWizardFactory _premiumPackSellingWizardFactory;
        private readonly IVideoDurationConstraint _videoDurationConstraint;
        private readonly Dispatcher _dispatcher;
        private readonly ICommand _removeTaskCommand;
        private string _url;
        private string _lastClipboardText;
        private bool _isPremiumPackActivated;
        private bool _isSuperSaleBannerVisible;
        private bool _isUpdatePageVisible;

        public MainViewModel(IMainModel mainModel, INavigator navigator, AnalyticsCollectorBase removeBrandingAnalyticsCollector,
            UsageStatisticsSitesSender usageStatisticsSitesSender, IAnalytics analytics, IGAnalyticsCategorizedCollector useStatisticsCollector,
            IGAnalyticsCategorizedCollector premiumPackCollector, IGAnalyticsCategorizedCollector speedOptionsCollector,
            IBusinessFeature brandingFeature, IBusinessFeature popOnExitInFvdFeature, IBusinessFeature premiumConversionFeature,
            IWebPayment donationPayment, IUserSettings userSettings, IOptions options, DownloadManager downloadManager, IPack superSalePack,
            ILicenseManager premiumPackLicenseManager, ILicenseManager superSalePackLicenseManager, IOptions optionsInstance,
            IFvdSuperSalePackStateMachine superSalePackStateMachine, IRemoveBrandingEmergenceDeterminator removeBrandingEmergenceDeterminator,
            IUrlOpener urlOpener, INewUserChecker newUserChecker, IWebPaymentAnalyticsSender webPaymentAnalyticsSender,
            IEnvironmentProvider environmentProvider, IUpdateWindowRoutine updateWindowRoutine, WatermarkService watermarkService,
            ApplicationSettings applicationSettings, IPremiumPackSellingWizardFactory premiumPackSellingWizardFactory,
            IPremiumPackSellingWizardFactory removeBrandingPackSellingWizardFactory, IVideoDurationConstraint videoDurationConstraint)
        {
            _mainModel = mainModel;
            _removeBrandingAnalyticsCollector = removeBrandingAnalyticsCollector;
            _usageStatisticsSitesSender = usageStatisticsSitesSender;
            _speedOptionsCollector = speedOptionsCollector;
            _popOnExitInFvdFeature = popOnExitInFvdFeature;
            _premiumConversionFeature = premiumConversionFeature;
            _donationPayment = donationPayment;
            _superSalePack = superSalePack;
            _premiumPackLicenseManager = premiumPackLicenseManager;
            _superSalePackLicenseManager = superSalePackLicenseManager;
            _superSalePackStateMachine = superSalePackStateMachine;
            _removeBrandingEmergenceDeterminator = removeBrandingEmergenceDeterminator;
            _urlOpener = urlOpener;
            _newUserChecker = newUserChecker;
            _updateWindowRoutine = updateWindowRoutine;
            _premiumPackSellingWizardFactory = premiumPackSellingWizardFactory;
            _videoDurationConstraint = videoDurationConstraint;
            BrandingFeature = brandingFeature;
            UserSettings = userSettings;
            Options = options;
            DownloadManager = downloadManager;
            WatermarkService = watermarkService;
            ApplicationSettings = applicationSettings;
            Analytics = analytics;
            AutomationViewModel = new AutomationViewModel(userSettings);

            // The queue runs its changes on the thread the main view model is made on, the UI thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            downloadManager.InitializeDispatcher(_dispatcher);
            downloadManager.Tasks.CollectionChanged += OnTasksChanged;
            _removeTaskCommand = new DelegateCommand<ITaskViewModel>(task => DownloadManager.Remove(task));

            SpeedLimitPresenter = new SpeedLimitPremiumPackPresenter(premiumPackSellingWizardFactory, options);
            SpeedLimitViewModel = new SpeedLimitViewModel(downloadManager, options, SpeedLimitPresenter, speedOptionsCollector, newUserChecker.IsNewUser());
            PremiumPackBannerViewModel = new PremiumPackBannerViewModel(new PremiumPackPageViewModel(), new CrossAdvertisingPageViewModel(),
                applicationSettings.Culture, premiumPackSellingWizardFactory);
            RefreshPremiumPackLicence(null);
            // The notice's install action opens the remove-branding offer.
            _removeBrandingAttentionPopupPresenter = new PaidFunctionalityAttentionPopupPresenter(navigator, analytics,
                () => removeBrandingPackSellingWizardFactory.CreateInstance(FvdPremiumPackPurchaseFormSource.Popup).Start());
            // The super-sale banner shows with the main window while the pack is offered and not activated.
            RefreshSuperSaleBanner();
            if (IsSuperSaleBannerVisible) superSalePackStateMachine.Fire(SuperSalePackStateMachineTrigger.SuperSaleBannerOnMainWindowShown);

            Mediator<ViewModelMessage>.Instance.Register(info => RunOnUi(() => AddUrl(((UrlInfo)info).url)), ViewModelMessage.DownloadUrl);
            Mediator<ViewModelMessage>.Instance.Register(LogIn, ViewModelMessage.LoginIntoAccountOnLogin);
            Mediator<ViewModelMessage>.Instance.Register(args => OpenTargetFolder(), ViewModelMessage.OpenTargetFolder);
            Mediator<ViewModelMessage>.Instance.Register(RefreshPremiumPackLicence, ViewModelMessage.RefreshPremiumPackLicence);
            Mediator<ViewModelMessage>.Instance.Register(child => SelectedChild = child, ViewModelMessage.SelectedChildChanged);

            // No collector is given for the update page, so it sends no events.
            UpdatePageViewModel = new UpdatePageViewModel(applicationSettings, null);
            UpdatePageViewModel.CheckForUpdateComplete += (sender, args) => RunOnUi(ShowUpdatePageIfNeeded);
            UpdatePageViewModel.StartUpdateCheck();

            // Waits until the main window is up and the UI thread idle.
            updateWindowRoutine.ShowIfNeededAsync();
        }

        public AutomationViewModel AutomationViewModel { get; }
        public IBusinessFeature BrandingFeature { get; }
        public IUserSettings UserSettings { get; }
        public IOptions Options { get; }
        public DownloadManager DownloadManager { get; }
        public WatermarkService WatermarkService { get; }
        public ApplicationSettings ApplicationSettings { get; }
        public IAnalytics Analytics { get; }
        public SpeedLimitPremiumPackPresenter SpeedLimitPresenter { get; }
        public SpeedLimitViewModel SpeedLimitViewModel { get; }
        public PremiumPackBannerViewModel PremiumPackBannerViewModel { get; }
        public UpdatePageViewModel UpdatePageViewModel { get; }

        /// <summary>
        /// The item of a playlist row selected last.
        /// </summary>
        public object SelectedChild { get; private set; }

        /// <summary>
        /// A finished or failed download, for its toast: its title, the toast's kind, its file and
        /// whether it was the last of the queue. The main window shows it where toasts are wanted.
        /// </summary>
        public event Action<string, PopupMessageType, string, bool> DownloadEnded;

        /// <summary>
        /// A page whose site asks for a login: the login's view model for that site, which the main
        /// window shows. Its login goes through LogIn.
        /// </summary>
        public event Action<LoginViewModel> LoginRequested;

        public bool IsPremiumPackActivated
        {
            get { return _isPremiumPackActivated; }
            private set
            {
                _isPremiumPackActivated = value;
                OnPropertyChanged("IsPremiumPackActivated");
            }
        }

        public bool IsSuperSaleBannerVisible
        {
            get { return _isSuperSaleBannerVisible; }
            private set
            {
                _isSuperSaleBannerVisible = value;
                OnPropertyChanged("IsSuperSaleBannerVisible");
            }
        }

        /// <summary>
        /// The main window shows the update page while a newer version is offered.
        /// </summary>
        public bool IsUpdatePageVisible
        {
            get { return _isUpdatePageVisible; }
            private set
            {
                _isUpdatePageVisible = value;
                OnPropertyChanged("IsUpdatePageVisible");
            }
        }

        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                OnPropertyChanged("Url");
            }
        }

        public ICommand AddUrlCommand => new DelegateCommand(() =>
        {
            AddUrl(Url);
            Url = string.Empty;
        }, () => !string.IsNullOrWhiteSpace(Url));

        public ICommand PremiumOfferCommand => new DelegateCommand(_mainModel.ShowPremiumOffer);
        public ICommand RemoveBrandingOfferCommand => new DelegateCommand(_mainModel.ShowRemoveBrandingOffer);
        public ICommand AlreadyHaveKeyCommand => new DelegateCommand(_mainModel.ShowAlreadyHaveKeyView);
        /// <summary>
        /// The banner's click leads the sale funnel to the pack's sale window; once the window
        /// has closed the funnel is back at the banner, which goes if the pack is now activated.
        /// </summary>
        public ICommand SuperSaleCommand => new DelegateCommand(() =>
        {
            _superSalePackStateMachine.Fire(SuperSalePackStateMachineTrigger.UserClickedBannerOnMainPage);
            _superSalePack.Install("main_window");
            _superSalePackStateMachine.Fire(SuperSalePackStateMachineTrigger.UserClickedCloseOnTwoPricesWindow);
            RefreshSuperSaleBanner();
        });
        public ICommand DonateCommand => new DelegateCommand(() => _urlOpener.Open(new Uri(_donationPayment.GenerateLink())));
        public ICommand OpenTargetFolderCommand => new DelegateCommand(OpenTargetFolder);

        /// <summary>
        /// The options' view model; closeOptions closes its window.
        /// </summary>
        public OptionsViewModel CreateOptionsViewModel(Action closeOptions)
        {
            return new OptionsViewModel(UserSettings, Options, DownloadManager, SpeedLimitPresenter, _speedOptionsCollector, closeOptions,
                ApplicationSettings, _newUserChecker.IsNewUser());
        }

        internal HistoryViewModel CreateHistoryViewModel()
        {
            return new HistoryViewModel(History.Instance, UserSettings);
        }

        /// <summary>
        /// An address becomes a row of the list that reads its page.
        /// </summary>
        public void AddUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return;
            Logger.Info("Address added: " + url);
            _usageStatisticsSitesSender?.Send(url);
            DownloadManager.Add(new ParsingViewModel(url.Trim(), DownloadManager, _mainModel, UserSettings, Options, BrandingFeature,
                _premiumConversionFeature, _removeBrandingAnalyticsCollector, _videoDurationConstraint, _premiumPackSellingWizardFactory,
                new PlaylistXmlReader(), WatermarkService, ApplicationSettings, Analytics));
        }

        /// <summary>
        /// While the options allow it, an address copied to the clipboard is added as if typed.
        /// </summary>
        public void InitClipboardMonitor()
        {
            var timer = new DispatcherTimer(DispatcherPriority.Background, _dispatcher) { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += (sender, args) => OnClipboardText(System.Windows.Clipboard.ContainsText() ? System.Windows.Clipboard.GetText() : null);
            _lastClipboardText = System.Windows.Clipboard.ContainsText() ? System.Windows.Clipboard.GetText() : null;
            timer.Start();
        }

        private void OnClipboardText(string text)
        {
            if (text == _lastClipboardText) return;
            _lastClipboardText = text;
            Uri uri;
            if (UserSettings.IsSnifferEnabled && Uri.TryCreate(text?.Trim(), UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                AddUrl(text);
            }
        }

        /// <summary>
        /// Keeps the unfinished downloads for the next start; where the exit offer applies it is
        /// made first (not when an update was asked for), and the program ends when it is over.
        /// </summary>
        public void Close(Action exit)
        {
            SavePersistentTasks();
            Action end = () =>
            {
                Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.ApplicationClosing);
                exit();
            };
            if (!_updateWindowRoutine.IsUpdateButtonClicked && !IsPremiumPackActivated && _popOnExitInFvdFeature.IsApplicable())
            {
                _mainModel.ShowKingLevelOffer(end);
            }
            else
            {
                end();
            }
        }

        public void SubscribeToParsingViewModel(ParsingViewModel parsingViewModel)
        {
            // A page read from the browser or the clipboard brings the window forward for its choice.
            parsingViewModel.QualitySelectionRequested += (sender, args) =>
                Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.MainWindowActivateRequested);
            // The picker's result has become the download's row by then.
            parsingViewModel.QualitySelectionRequested += (sender, args) => parsingViewModel.SelectViewModel.Closed += ShowRemoveBrandingNoticeIfNeeded;
            // A private video asks for the login of its site.
            parsingViewModel.LoginRequested += (sender, args) => LoginRequested?.Invoke(new LoginViewModel(UserSettings, parsingViewModel.SiteID));
        }

        /// <summary>
        /// A download converted to a video by the free build carries the logo (see VideoTask.Convert);
        /// where the remove-branding offer applies, the notice tells it as the download starts.
        /// </summary>
        private void ShowRemoveBrandingNoticeIfNeeded(AbstractSelectionResult result)
        {
            var carriesLogo = result != null && result.SelectedAction.ToLastTaskAction() == TaskAction.Convert
                && result.OutputType.ToConversionType() != ConversionType.MP3 && WatermarkService.IsEnabled;
            if (carriesLogo && _removeBrandingEmergenceDeterminator.CheckIsVisibleFor(result.AbstractVideoInfo))
            {
                _removeBrandingAttentionPopupPresenter.ShowIfNeeded();
            }
        }

        public void SubscribeToTaskViewModels(ITaskViewModel viewModel)
        {
            viewModel.QueueItemCompleted += (sender, args) =>
            {
                // The row gives its place back after each step too; only its end has a toast.
                if (!viewModel.IsFinished && !viewModel.IsFailed) return;
                var type = viewModel.IsFailed ? PopupMessageType.DownloadError : PopupMessageType.TaskCompleted;
                var isLast = DownloadManager.GetActiveTasks().All(task => task == viewModel);
                if (UserSettings.ShowPopups) DownloadEnded?.Invoke(viewModel.Title, type, viewModel.Task.Info?.OutputName, isLast);
            };
        }

        private void OnTasksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A row moved in the queue is already subscribed. A new row's close button takes it out of
            // the queue.
            if (e.Action == NotifyCollectionChangedAction.Move) return;
            foreach (var task in e.NewItems?.OfType<ITaskViewModel>() ?? Enumerable.Empty<ITaskViewModel>())
            {
                task.RemoveCommand = _removeTaskCommand;
                task.Subscribe(this);
            }
        }

        private void RunOnUi(Action action)
        {
            if (_dispatcher.CheckAccess()) action();
            else _dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        /// <summary>
        /// Logging in to a site is the page parser's; its replacement says how it ended.
        /// </summary>
        private void LogIn(object account)
        {
            var result = new HtmlParser().LogIn((Account)account);
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.KeyboardLoginResult, result);
        }

        private void OpenTargetFolder()
        {
            var folder = UserSettings.LastSelectedVideoFolders.FirstOrDefault();
            if (string.IsNullOrEmpty(folder)) return;
            Process.Start("explorer.exe", "\"" + folder + "\"");
        }

        private void ShowUpdatePageIfNeeded()
        {
            IsUpdatePageVisible = UpdatePageViewModel.NeedToShow();
            if (IsUpdatePageVisible) UpdatePageViewModel.Show();
        }

        private void RefreshPremiumPackLicence(object args)
        {
            IsPremiumPackActivated = _premiumPackLicenseManager.EnsureLicenseIsValid();
            PremiumPackBannerViewModel.IsVisible = !IsPremiumPackActivated;
        }

        private void RefreshSuperSaleBanner()
        {
            IsSuperSaleBannerVisible = _superSalePack != null && !_superSalePackLicenseManager.EnsureLicenseIsValid();
        }

        /// <summary>
        /// Puts the downloads saved unfinished back into the queue, in their order, each at the
        /// action where it stopped; a paused one stays paused.
        /// </summary>
        public void LoadPersistentTasks()
        {
            var persistentManager = new PersistentManager(UserSettings.MainPersistentListFilename);
            persistentManager.LoadState();
            var restored = persistentManager.Tasks.Select(task => task.Restore(this))
                .Where(info => info != null)
                .OrderBy(info => info.QueuePosition)
                .ToList();
            RunOnUi(() =>
            {
                foreach (var info in restored)
                {
                    DownloadManager.Add(info.CreateTaskViewModel(), info.QueuePosition);
                }
            });
        }

        /// <summary>
        /// Writes every unfinished download of the queue, with its place in it, for the next start.
        /// </summary>
        public void SavePersistentTasks()
        {
            var persistentManager = new PersistentManager(UserSettings.MainPersistentListFilename);
            persistentManager.ClearAllFiles();
            var tasks = DownloadManager.GetNotParsingTasks().ToList();
            foreach (var task in tasks.Where(task => !task.IsFinished))
            {
                persistentManager.AddTask(task.CreatePersistentTask(tasks.IndexOf(task)));
            }
            persistentManager.SaveState();
        }
    }
}
