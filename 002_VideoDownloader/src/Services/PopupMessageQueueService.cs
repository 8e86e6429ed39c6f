/*
 * Shows popup notices stacked at the bottom right of the work area. A shared static queue holds
 * their view models, and a notice's index in the queue sets its vertical slot. A new notice takes
 * the first slot whose notice is closed; failing that, it adds a slot while under
 * MaxMessagesCount; failing that, it replaces the oldest notice. A dictionary maps each view model
 * to its window until a close or quick-close request removes the entry. All of this state is
 * static and shared by every caller.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VideoDownloader.Enums;
using VideoDownloader.ViewModels;
using VideoDownloader.Views;


namespace VideoDownloader.Services
{
    public static class PopupMessageQueueService
    {
        #region Properties

        /// <summary>
        /// Passed to every new notice as its closing delay in milliseconds; 5 seconds until set.
        /// </summary>
        public static int ClosingTime { get; set; }
        /// <summary>
        /// This caps growth only: the count is checked before adding, so lowering it later does not
        /// shrink a queue that is already larger.
        /// </summary>
        public static int MaxMessagesCount { get; set; }
        /// <summary>
        /// Gap kept between the popups and the work area's right and bottom edges.
        /// </summary>
        public static Size BottomRightIndent { get; set; }

        #endregion Properties

        #region Variables

        /// <summary>
        /// Index 0 is the slot nearest the bottom edge. Closed entries stay in the list until a new
        /// notice reuses their slot.
        /// </summary>
        private static readonly List<PopupMessageViewModel> MessageQueue;
        /// <summary>
        /// Holds each popup's window from creation until a close or quick-close request removes it.
        /// </summary>
        private static readonly Dictionary<PopupMessageViewModel, PopupMessageView> ViewModelToViewDictionary;

        private static Logger Logger;

        #endregion Variables

        #region Constructors

        static PopupMessageQueueService()
        {
            MessageQueue = new List<PopupMessageViewModel>();
            ViewModelToViewDictionary = new Dictionary<PopupMessageViewModel, PopupMessageView>();
            Logger = LogManager.GetCurrentClassLogger();

            ClosingTime = 5000;
            MaxMessagesCount = 4;
            BottomRightIndent = new Size(3, 2);
        }

        #endregion Constructors

        #region Public methods

        public static void AddMessage(string title, PopupMessageType messageType, string taskFolder, bool isLastTask)
        {
            // A null title becomes empty, so the view model never receives null.
            if (string.IsNullOrEmpty(title))
            {
                title = string.Empty;
            }

            var messageViewModel = new PopupMessageViewModel(messageType, title, TimeSpan.FromMilliseconds(ClosingTime), taskFolder);
            var messageView = new PopupMessageView { DataContext = messageViewModel };

            ViewModelToViewDictionary.Add(messageViewModel, messageView);
            messageViewModel.CloseRequest += MessageViewModelCloseRequest;
            // Quick close turns off the hide animation and drops the dictionary entry before
            // closing. A later close request for the same notice then finds no window and does
            // nothing.
            messageViewModel.QuickCloseRequest += (sender) =>
            {
                messageViewModel.HideAnimationType = Dravoto.CustomControls.AnimationType.None;
                ViewModelToViewDictionary.Remove(messageViewModel);
                messageView.AnimatedClose();
            };
            messageViewModel.ShowRequest += (sender) => messageView.Show();

            //Position windows properly. Replace old windows (messages) with new windows.
            for (int i = 0; i < MessageQueue.Count; i++)
            {
                // The lowest closed slot is reused first, so gaps fill from the bottom up.
                if (MessageQueue[i].IsClosed)
                {
                    MessageQueue[i] = messageViewModel;
                    SetPosition(messageView, i);
                    messageViewModel.Show();

                    return;
                }
            }

            // With no closed slot, the queue grows while its count is below MaxMessagesCount.
            if (MessageQueue.Count < MaxMessagesCount)
            {
                MessageQueue.Add(messageViewModel);
                SetPosition(messageView, MessageQueue.Count - 1);
                messageViewModel.Show();

                return;
            }

            // When every slot is open, the notice with the earliest CreationTime is replaced. If
            // several share that time, FindIndex picks the lowest index.
            DateTime oldestCreationTime = MessageQueue.Min(message => message.CreationTime);
            int oldestIndex = MessageQueue.FindIndex(message => message.CreationTime == oldestCreationTime);

            MessageQueue[oldestIndex] = messageViewModel;
            SetPosition(messageView, oldestIndex);
            messageViewModel.Show();
        }

        /// <summary>
        /// Calls QuickClose on every queued notice; the entries stay in the queue.
        /// </summary>
        public static void QuickCloseAll()
        {
            Logger.Info("Clearing popup messages queue");

            foreach (var message in MessageQueue)
            {
                message.QuickClose();
            }

            Logger.Info("Popup messages queue cleared");
        }

        /// <summary>
        /// Asks every queued notice to close through its view model; the queue keeps its entries.
        /// </summary>
        public static void CloseAll()
        {
            foreach (var message in MessageQueue)
            {
                message.CloseExecute();
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Example: work area bottom 1040, height 100 and indent height 2 give slot 0 a Top of 1040
        /// - 100 - 2 = 938, and slot 1 a Top of 838.
        /// </summary>
        private static void SetPosition(PopupMessageView messageView, int numberInQueue)
        {
            // Runs synchronously on the window's dispatcher thread, because WPF window properties
            // can only be set there.
            messageView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                messageView.Left = SystemParameters.WorkArea.Right - messageView.Width - BottomRightIndent.Width;
                messageView.Top = SystemParameters.WorkArea.Bottom - (numberInQueue + 1) * messageView.Height - BottomRightIndent.Height;
            }));
        }

        private static void MessageViewModelCloseRequest(object sender)
        {
            PopupMessageView messageView;
            try
            {
                // The cast throws if the sender is not a PopupMessageViewModel; the catch logs
                // that and rethrows.
                if (ViewModelToViewDictionary.TryGetValue((PopupMessageViewModel)sender, out messageView))
                {
                    // A closed notice's window is no longer held.
                    ViewModelToViewDictionary.Remove((PopupMessageViewModel)sender);
                    messageView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        messageView.AnimatedClose();
                    }));
                }
            }
            catch (Exception)
            {
                Logger.Info("Popup message closed with error");
                throw;
            }
        }

        #endregion Private methods
    }
}
