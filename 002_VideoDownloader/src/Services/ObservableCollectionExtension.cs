/*
 * Adds an in-place sort to ObservableCollection built from adjacent Move calls, so bound views
 * receive move notifications rather than a reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VideoDownloader.Services
{
    public static class ObservableCollectionExtension
    {
        /// <summary>
        /// Bubble sort by key with the default comparer. Only pairs that compare strictly greater
        /// are moved, so equal keys keep their order. Example: keys 3,1,2 become 1,3,2 and then
        /// 1,2,3 in the first pass.
        /// </summary>
        public static void Sort<TSource, TValue>(this ObservableCollection<TSource> source, Func<TSource, TValue> selector)
        {
            // After each pass the largest remaining key sits at index i, so the inner loop stops
            // there.
            for (int i = source.Count - 1; i >= 0; i--)
            {
                for (int j = 1; j <= i; j++)
                {
                    TSource item1 = source.ElementAt(j - 1);
                    TSource item2 = source.ElementAt(j);
                    var selectedItem1 = selector.Invoke(item1);
                    var selectedItem2 = selector.Invoke(item2);
                    var compareResult =
                        Comparer<TValue>.Default.Compare(selectedItem1, selectedItem2);
                    if (compareResult > 0)
                    {
                        source.Move(j - 1, j);
                    }
                }
            }
        }
    }
}
