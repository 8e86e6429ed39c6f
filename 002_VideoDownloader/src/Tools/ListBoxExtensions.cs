/*
 * Adds an attachable IsAutoScroll switch for list boxes. When it is on, the list box's source
 * collection is watched, and after each change one item is made current and scrolled into view.
 * Turning the switch on or off subscribes or unsubscribes the shared handler and adds or drops the
 * source in a static map. The handler uses that map to find the list box. The source is read at
 * the moment the switch changes, so only a notifying collection already in place then is watched.
 */
namespace VideoDownloader.Tools
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;

    public class ListBoxExtensions : DependencyObject
    {
        public static bool GetIsAutoscroll(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsAutoScrollProperty);
        }

        public static void SetIsAutoscroll(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAutoScrollProperty, value);
        }

        /// <summary>
        /// Defaults to false; each change of the value runs OnIsAutoscrolledChanged.
        /// </summary>
        public static readonly DependencyProperty IsAutoScrollProperty =
            DependencyProperty.RegisterAttached("IsAutoScroll", typeof (bool), typeof (ListBoxExtensions),
                new UIPropertyMetadata(false, OnIsAutoscrolledChanged));

        /// <summary>
        /// The list box of each watched item source, so the handler scrolls the list box whose
        /// collection changed.
        /// </summary>
        private static readonly Dictionary<object, ListBox> _listBoxes = new Dictionary<object, ListBox>();

        private static void OnIsAutoscrolledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool value = (bool) e.NewValue;
            var listBox = d as ListBox;
            // Setting the property on anything but a ListBox is ignored.
            if (listBox == null) return;
            INotifyCollectionChanged changeNotifiableSource = listBox.Items.SourceCollection as INotifyCollectionChanged;
            if (changeNotifiableSource != null)
            {
                if (value)
                {
                    // The map holds one list box per source, so turning the switch on for a second
                    // list box that shares the collection replaces the first.
                    _listBoxes[changeNotifiableSource] = listBox;
                    changeNotifiableSource.CollectionChanged += ListBoxDataCollectionChanged;
                }
                else
                {
                    _listBoxes.Remove(changeNotifiableSource);
                    changeNotifiableSource.CollectionChanged -= ListBoxDataCollectionChanged;
                }
            }
        }

        private static void ListBoxDataCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ListBox listBox;
            // Changes from a source that is not in the map are ignored.
            if (!_listBoxes.TryGetValue(sender, out listBox)) return;
            var listBoxItems = listBox.Items;

            object item = null;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Move:
                    // For an add or a move, the target is the last of the new items; adding three
                    // rows scrolls to the third.
                    item = e.NewItems[e.NewItems.Count - 1];

                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (listBoxItems.Count < e.OldStartingIndex)
                    {
                        item = listBoxItems[e.OldStartingIndex - 1];
                    }
                    else if (listBoxItems.Count > 0)
                    {
                        // Picks the item at the removed index, the last item when that index is at
                        // or past the end, or the first item otherwise. With 3 items and index 3
                        // this is index 2.
                        int i = e.OldStartingIndex;
                        if (i > 0 && i < listBoxItems.Count)
                        {
                            item = listBoxItems[i];
                        }
                        else if (i >= listBoxItems.Count)
                        {
                            item = listBoxItems[listBoxItems.Count - 1];
                        }
                        else
                        {
                            item = listBoxItems[0];
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // After a reset the view goes back to the first item, if there is one.
                    if (listBoxItems.Count > 0)
                    {
                        item = listBoxItems[0];
                    }

                    break;
            }

            // When no item was chosen, neither the current item nor the scroll position changes.
            if (item != null)
            {
                // The item first becomes the view's current item, then the list box scrolls until
                // it is visible.
                listBoxItems.MoveCurrentTo(item);
                listBox.ScrollIntoView(item);
            }
        }
    }
}
