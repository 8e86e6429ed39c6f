/*
 * Builds two lists of view models from the download history: one with every item, and one with
 * only the items that match the search text. Each HistoryItem gets exactly one
 * HistoryItemViewModel, kept in a dictionary, so both lists and every refill reuse the same
 * instance. Refresh runs once when the object is built, and again whenever the history collection
 * changes. Setting SearchText refills only the found list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Common.ViewModels;
using VideoDownloader.Model.History;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// The history window's two lists: every finished download, and while a search text is typed,
    /// the downloads that match it.
    /// </summary>
    internal class HistoryViewModel : ViewModelBase
    {
        private readonly History _history;
        /// <summary>
        /// The cache is keyed by the item's equality, so an item in both lists maps to one view
        /// model. For example, item A matching the search appears in Items and FoundItems as the
        /// same object.
        /// </summary>
        private readonly Dictionary<HistoryItem, HistoryItemViewModel> _viewModels = new Dictionary<HistoryItem, HistoryItemViewModel>();
        private readonly IUserSettings _userSettings;
        private string _searchText;

        public HistoryViewModel(History history, IUserSettings userSettings)
        {
            _history = history;
            _userSettings = userSettings;
            // The dispatcher is captured at construction, so this view model must be created on
            // the thread that owns the bound lists. The handler below posts Refresh to that thread
            // instead of filling the lists on the thread that raised the change.
            var dispatcher = Dispatcher.CurrentDispatcher;
            // Finished downloads add their items on the engine's threads; the lists follow on this one.
            history.Items.CollectionChanged += (sender, args) => dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Refresh));
            Refresh();
        }

        public ObservableCollection<HistoryItemViewModel> Items { get; } = new ObservableCollection<HistoryItemViewModel>();
        public ObservableCollection<HistoryItemViewModel> FoundItems { get; } = new ObservableCollection<HistoryItemViewModel>();

        /// <summary>
        /// A search text of only spaces counts as not searching, although Find is still called with
        /// it.
        /// </summary>
        public bool IsSearching => !string.IsNullOrWhiteSpace(_searchText);

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                // The found list is refilled before the notifications go out, so views reacting to
                // IsSearching already see the new matches.
                Fill(FoundItems, _history.Find(value));
                OnPropertyChanged("SearchText");
                OnPropertyChanged("IsSearching");
            }
        }

        private void Refresh()
        {
            // The history is copied first, so the loop runs over a fixed list.
            Fill(Items, _history.Items.ToList());
            Fill(FoundItems, _history.Find(_searchText));
        }

        private void Fill(ObservableCollection<HistoryItemViewModel> list, IEnumerable<HistoryItem> items)
        {
            // Each list is rebuilt whole: a Clear, then one Add per item.
            list.Clear();
            foreach (var item in items)
            {
                HistoryItemViewModel viewModel;
                if (!_viewModels.TryGetValue(item, out viewModel))
                {
                    _viewModels[item] = viewModel = new HistoryItemViewModel(item, _userSettings);
                }
                list.Add(viewModel);
            }
        }
    }
}
