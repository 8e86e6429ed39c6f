using VideoDownloader.Views;

namespace VideoDownloader.Settings
{
    public partial class UserSettings
    {
        /// <summary>
        /// The history list's layout as HistoryView stores it.
        /// </summary>
        public HistoryView.ListLayout HistoryListLayout
        {
            get { return (HistoryView.ListLayout)_historyListLayout; }
            set { _historyListLayout = (int)value; }
        }
    }
}
