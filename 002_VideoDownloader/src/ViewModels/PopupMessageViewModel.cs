/*
 * Backs one pop-up notification. The constructor picks the icon, header and text from the message
 * type and arms a one-shot timer, and Show starts that timer and raises ShowRequest so the view
 * can display the message. The view is asked to close through CloseRequest, which is raised when
 * the timer elapses or when CloseCommand or PopupActionCommand runs, and through QuickCloseRequest
 * when QuickClose is called. During closing, BeforeCloseCommand detaches the timer handler and
 * marks IsClosed, and AfterCloseCommand raises MessageClosed. PopupActionCommand either sends a
 * mediator message to open the output folder or shows the task's file in Explorer, and then
 * closes.
 */
using System;
using System.Timers;
using Common;
using Common.Commands;
using Common.ViewModels;
using Dravoto.CustomControls;
using VideoDownloader.Enums;
using VideoDownloader.Model;
using Timer = System.Timers.Timer;
using System.Drawing;
using System.Windows.Input;
using Common.Mediator;
using RalsaBex;
using ViewModelMessage = RalsaBex.ViewModelMessage;
using System.Diagnostics;
using System.IO;
using NLog;

namespace VideoDownloader.ViewModels
{
    public class PopupMessageViewModel : ViewModelBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// One-shot timer that measures the message lifetime; it is created in the constructor but
        /// started only by Show.
        /// </summary>
        private Timer _messageLifeTimer = null;
        public delegate void CloseRequestEventHandler(object sender);
        public delegate void ShowRequestEventHandler(object sender);
        public delegate void MessageClosedEventHandler(object sender);

        /// <summary>
        /// The System.Timers.Timer constructor rejects an interval of zero or less with an
        /// ArgumentException, so the lifetime must be positive. CreationTime is local time.
        /// </summary>
        public PopupMessageViewModel(PopupMessageType type, string message, TimeSpan lifetime)
        {            
            MessageApplicationIcon = Properties.Resources.fvd_24;
            InformationIcon = GetInformationIcon(type);
            Header = type.GetDescription();
            Message = message;
            Lifetime = lifetime;
            _messageType = type;

            IsClosed = false;
            CreationTime = DateTime.Now;

            // AutoReset false makes Elapsed fire once. For example, a 5-second lifetime gives a
            // single close request 5000 ms after Show, not one every 5 seconds.
            _messageLifeTimer = new Timer(lifetime.TotalMilliseconds)
            {
                AutoReset = false
            };
            _messageLifeTimer.Elapsed += MessageLifeElapsed;
        }

        /// <summary>
        /// taskFolder is the path PopupActionExecute hands to Explorer; the shorter constructor
        /// leaves it null, so the action then only closes the message.
        /// </summary>
        public PopupMessageViewModel(PopupMessageType type, string message, TimeSpan lifetime, string taskFolder)
            : this(type, message, lifetime)
        {
            _taskFolder = taskFolder;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no synchronizing object
        /// is set, so CloseRequest handlers raised from here do not run on the UI thread.
        /// </summary>
        private void MessageLifeElapsed(object sender, ElapsedEventArgs e)
        {
            IsClosed = true;
            OnCloseRequested();
        }

        /// <summary>
        /// Raised by the timer, by CloseCommand and by PopupActionCommand; it carries only the
        /// sender, so handlers read any state from the view model itself.
        /// </summary>
        public event CloseRequestEventHandler CloseRequest;
        void OnCloseRequested()
        {
            if (CloseRequest != null)
                CloseRequest(this);
        }

        /// <summary>
        /// Raised only by QuickClose; unlike the timer path it does not set IsClosed.
        /// </summary>
        public event CloseRequestEventHandler QuickCloseRequest;
        void OnQuickCloseRequested()
        {
            if (QuickCloseRequest != null)
                QuickCloseRequest(this);
        }

        public event ShowRequestEventHandler ShowRequest;
        void OnShowRequested()
        {
            if (ShowRequest != null)
                ShowRequest(this);
        }

        /// <summary>
        /// Public, so the view can raise it directly as well as through AfterCloseCommand.
        /// </summary>
        public event MessageClosedEventHandler MessageClosed;
        public void OnMessageClosed()
        {
            if (MessageClosed != null)
                MessageClosed(this);
        }

        /// <summary>
        /// Each setter here compares the new value with the stored one and raises PropertyChanged
        /// only on a change; Bitmap has no == overload, so icons compare by reference.
        /// </summary>
        public Bitmap MessageApplicationIcon
        {
            get { return _messageApplicationIcon; }
            set
            {
                if (_messageApplicationIcon == value)
                {
                    return;
                }
                _messageApplicationIcon = value;
                OnPropertyChanged("MessageApplicationIcon");
            }
        }
        public Bitmap InformationIcon
        {
            get { return _informationIcon; }
            set
            {
                if (_informationIcon == value)
                {
                    return;
                }
                _informationIcon = value;
                OnPropertyChanged("InformationIcon");
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message == value)
                {
                    return;
                }
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        public string Header
        {
            get { return _header; }
            set
            {
                if (_header == value)
                {
                    return;
                }
                _header = value;
                OnPropertyChanged("Header");
            }
        }

        /// <summary>
        /// Set only in the constructor; the timer interval is taken from the constructor argument,
        /// not read back from this property.
        /// </summary>
        public TimeSpan Lifetime { get; private set; }

        public AnimationType HideAnimationType
        {
            get { return _hideAnimationType; }
            set
            {
                if (_hideAnimationType == value)
                {
                    return;
                }

                _hideAnimationType = value;
                OnPropertyChanged("HideAnimationType");
            }
        }

        /// <summary>
        /// Becomes true when the timer elapses or BeforeCloseCommand runs; CloseExecute and
        /// QuickClose leave it unchanged.
        /// </summary>
        public bool IsClosed { get; private set; }

        public DateTime CreationTime { get; private set; }

        private Bitmap _messageApplicationIcon;
        private Bitmap _informationIcon;
        private string _message;
        private string _header;

        private DelegateCommand _beforeCloseCommand;
        public ICommand BeforeCloseCommand
        {
            get 
            {
                // Detaching the handler keeps a still-running timer from raising a second
                // CloseRequest once closing has begun; the timer itself is not stopped.
                return _beforeCloseCommand ?? (_beforeCloseCommand = new DelegateCommand(() =>
                    {
                        _messageLifeTimer.Elapsed -= MessageLifeElapsed;
                        IsClosed = true;
                    })); 
            }
        }

        private DelegateCommand _afterCloseCommand;
        public ICommand AfterCloseCommand
        {
            get
            {
                return _afterCloseCommand ?? (_afterCloseCommand = new DelegateCommand(
                    () =>
                    {
                        OnMessageClosed();
                    }));
            }
        }

        private DelegateCommand _closeCommand;
        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new DelegateCommand(CloseExecute)); }
        }

        private DelegateCommand _popupActionCommand;
        public ICommand PopupActionCommand
        {
            get { return _popupActionCommand ?? (_popupActionCommand = new DelegateCommand(PopupActionExecute)); }
        }

        /// <summary>
        /// The timer starts before ShowRequest is raised, so the lifetime counts from this call.
        /// </summary>
        public void Show()
        {
            _messageLifeTimer.Start();
            OnShowRequested();
        }

        public void QuickClose()
        {
            OnQuickCloseRequested();
        }

        /// <summary>
        /// Only raises CloseRequest; the timer keeps running and IsClosed is left as it is.
        /// </summary>
        public void CloseExecute()
        {
            OnCloseRequested();
        }

        /// <summary>
        /// Message types other than the four listed get no information icon (null).
        /// </summary>
        private static Bitmap GetInformationIcon(PopupMessageType type)
        {
            switch (type)
            {
                case PopupMessageType.TaskCompleted:
                case PopupMessageType.AllCompleted:
                    return Properties.Resources.TaskPopupIconOK;

                case PopupMessageType.DownloadError:
                case PopupMessageType.ConversionError:
                    return Properties.Resources.TaskPopupIconError;

                default:
                    return null;
            }
        }

        private PopupMessageType _messageType;
        private string _taskFolder;
        private AnimationType _hideAnimationType;

        private void PopupActionExecute()
        {
            // AllCompleted sends OpenTargetFolder to the mediator's colleagues and closes, without
            // looking at _taskFolder.
            if (_messageType == PopupMessageType.AllCompleted)
            {
                // Open output folder
                Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.OpenTargetFolder, true);
                CloseExecute();
                return;
            }

            // For other types the path is used only if it is not blank, and Explorer starts only
            // when File.Exists finds a file there; a directory path fails that test, and then
            // nothing is shown.
            if (!String.IsNullOrWhiteSpace(_taskFolder))
            {
                StatisticLog.LogValues("ActionExecute", "PopupMessage");
                if (File.Exists(_taskFolder))
                {
                    // The /select switch makes Explorer open the containing folder with the file
                    // highlighted; the quotes keep a path with spaces as one argument.
                    string args = "/select, \"" + Path.GetFullPath(_taskFolder) + "\"";
                    try
                    {
                        Process.Start("explorer.exe", args);
                    }
                    catch (Exception)
                    {
                        // A failed start is only logged at Info level, and the message still
                        // closes below.
                        Logger.Info("Cannot start explorer to show file folder");
                    }
                    
                }
            }
            // Every path through the action ends by raising CloseRequest.
            CloseExecute();
        }
    }
}
