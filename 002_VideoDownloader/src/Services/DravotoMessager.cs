/*
 * Shows the two out-of-space dialogs on the WPF UI thread, so worker threads can call these
 * methods directly.
 */
using Common;
using Common.DravotoDialogs;
using System.Windows;

namespace VideoDownloader.Services
{
    public static class DravotoMessager
    {
        /// <summary>
        /// Dispatcher.Invoke takes a Delegate, and an anonymous method needs a concrete delegate
        /// type before it can be passed that way.
        /// </summary>
        private delegate void ShowDialogCallback();

        public static void ShowMessageNoFreeSpaceOnOutputPath()
        {
            ShowDialogCallback call = new ShowDialogCallback(delegate()
            {
                DravotoDialog.Show(DravotoCommon.MsgTitleNoFreeSpace, DravotoCommon.MsgTextNoFreeSpaceOnOutputPath);
            });
            // Invoke is synchronous, so the calling thread waits until the dialog code has run on
            // the dispatcher.
            Application.Current.Dispatcher.Invoke(call, null);
        }

        public static void ShowMessageNoFreeSpaceOnTempPath()
        {
            ShowDialogCallback call = new ShowDialogCallback(delegate()
            {
                DravotoDialog.Show(DravotoCommon.MsgTitleNoFreeSpace, DravotoCommon.MsgTextNoFreeSpaceOnTempPath);
            });
            Application.Current.Dispatcher.Invoke(call, null);
        }
    }
}
