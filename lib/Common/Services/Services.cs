using System.Windows;

namespace Common.Services
{
    public static class DialogShowHelper
    {
        /// <summary>
        /// Shows the window modally over the program's active window.
        /// </summary>
        public static bool? ShowWindowAsDialog(Window window)
        {
            if (Application.Current != null && Application.Current.MainWindow != window)
            {
                window.Owner = Application.Current.MainWindow;
            }
            return window.ShowDialog();
        }
    }

    public interface IPricesUrlProvider
    {
        string GetPricesUrl();
    }

    /// <summary>
    /// Tells the statistics server that a key was activated, or failed to be.
    /// </summary>
    public interface IKeyActivationStatisticsSender
    {
        void Send(string licenseKey, bool activated);
    }
}
