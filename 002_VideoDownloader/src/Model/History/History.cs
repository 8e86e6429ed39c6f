/*
 * Keeps finished downloads newest first in an observable list that is read from a binary file when
 * the history is built. The whole list is written back to the file after each Add or Remove. The
 * shared Instance uses the default history file, and other instances can use another file. Add,
 * Remove and Find lock the item list itself, so their changes and searches don't interleave across
 * threads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using NLog;
using VideoDownloader.Settings;

namespace VideoDownloader.Model.History
{
    /// <summary>
    /// The finished downloads, newest first, kept in a file so that they outlive the program.
    /// Each change writes the file; a file that can't be read gives an empty history.
    /// </summary>
    public class History
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The default history file is read only on the first access of Instance.
        /// </summary>
        private static readonly Lazy<History> LazyInstance = new Lazy<History>(() => new History(UserSettings.DefaultHistoryFilename));
        private readonly string _filename;

        public History(string filename)
        {
            _filename = filename;
            Items = new ObservableCollection<HistoryItem>(Read());
        }

        public static History Instance => LazyInstance.Value;

        public ObservableCollection<HistoryItem> Items { get; }

        public void Add(HistoryItem item)
        {
            lock (Items)
            {
                // Inserting at index 0 keeps the newest item first, and writing inside the lock
                // keeps the file in step with the list.
                Items.Insert(0, item);
                Write();
            }
        }

        public void Remove(HistoryItem item)
        {
            lock (Items)
            {
                Items.Remove(item);
                Write();
            }
        }

        /// <summary>
        /// The items whose title holds the text, in any case; none for an empty text.
        /// </summary>
        public IEnumerable<HistoryItem> Find(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return Enumerable.Empty<HistoryItem>();
            lock (Items)
            {
                // The matches are copied into a list inside the lock, so callers walk a snapshot
                // rather than the live collection.
                return Items.Where(item => item.Title != null && item.Title.IndexOf(text.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
            }
        }

        private List<HistoryItem> Read()
        {
            try
            {
                using (var stream = File.OpenRead(_filename))
                {
                    // Any failure here, such as a missing file or a stream that is not a record
                    // list, goes to the catch and gives an empty history.
                    return ((List<HistoryRecord>)new BinaryFormatter().Deserialize(stream)).Select(record => new HistoryItem(record)).ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.Info("No history read from " + _filename + ": " + ex.Message);
                return new List<HistoryItem>();
            }
        }

        private void Write()
        {
            // Creating the folder first lets the first write succeed before the folder exists.
            Directory.CreateDirectory(Path.GetDirectoryName(_filename));
            using (var stream = File.Create(_filename))
            {
                new BinaryFormatter().Serialize(stream, Items.Select(item => item.Record).ToList());
            }
        }
    }
}
