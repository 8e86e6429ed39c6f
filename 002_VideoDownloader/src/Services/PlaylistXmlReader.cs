/*
 * Keeps a per-playlist record of output folders in an XML file under the playlists history folder.
 * Each public call reads the whole file into a list of key/value elements, and adding writes the
 * whole list back. A missing or unreadable file reads as empty, and serializer failures while
 * writing are only logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Common;
using Common.Tools;
using NLog;
using VideoDownloader.Settings;

namespace VideoDownloader.Services
{
    public class PlaylistXmlReader : IPlaylistXmlReader
    {
        /// <summary>
        /// XmlSerializer maps these public fields to XML elements, so renaming them changes the
        /// element names in the file.
        /// </summary>
        public class DictionaryElement
        {
            public string Key;
            public string Value;
        }

        /// <summary>
        /// Both paths are fixed from UserSettings.DefaultPlaylistsHistoryPath when the instance is
        /// created.
        /// </summary>
        private string _defaultPlaylistsHistoryPath = UserSettings.DefaultPlaylistsHistoryPath;
        private string _playlistDictionaryPath = Path.Combine(UserSettings.DefaultPlaylistsHistoryPath, "PlaylistDictionary.xml");

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public SerializableDictionary<string, string> GetPlaylistDictionary()
        {
            // Each stored element becomes one entry: the key is the playlist ID and the value is
            // the output folder.
            var dictionary = new SerializableDictionary<string, string>();
            List<DictionaryElement> elements = ReadXmlDictionary();
            foreach (DictionaryElement dictionaryElement in elements)
            {
                dictionary.Add(dictionaryElement.Key, dictionaryElement.Value);
            }
            return dictionary;
        }

        public void AddPlaylistToPlaylistDictionary(string id, string outputDirectory)
        {
            // Null or empty IDs are ignored and nothing is written.
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            bool isAdded = false;
            DictionaryElement newElement = new DictionaryElement {Key = id, Value = outputDirectory};
            List<DictionaryElement> elements = ReadXmlDictionary();

            // Updates only the first element with a matching key; if none matches, the new pair is
            // appended. A repeated ID therefore replaces its folder instead of adding a second
            // entry.
            foreach (DictionaryElement dictionaryElement in elements.Where(dictionaryElement => dictionaryElement.Key == newElement.Key))
            {
                dictionaryElement.Value = newElement.Value;
                isAdded = true;
                break;
            }
            if (!isAdded)
            {
                elements.Add(newElement);
            }

            // The full list is written back on every add, even when only one value changed.
            WriteXmlDictionary(elements);
        }

        private List<DictionaryElement> ReadXmlDictionary()
        {
            List<DictionaryElement> elements;
            try
            {
                var serializer = new XmlSerializer(typeof(List<DictionaryElement>));
                // DTDs are rejected and no resolver is set, so external references are not
                // followed while reading.
                using (var streamReader = new StreamReader(_playlistDictionaryPath))
                using (var xmlReader = XmlReader.Create(streamReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    elements = (List<DictionaryElement>)serializer.Deserialize(xmlReader);
                }
            }
            catch (Exception)
            {
                elements = new List<DictionaryElement>();
            }
            return elements;
        }

        private void WriteXmlDictionary(List<DictionaryElement> dictionary)
        {
            // This call runs outside the try, so a failure to create the folder reaches the
            // caller.
            FilenameTools.EnsureFolder(_defaultPlaylistsHistoryPath);
            try
            {
                var serializer = new XmlSerializer(typeof(List<DictionaryElement>));
                // Passing false overwrites the file rather than appending to it.
                using (var streamWriter = new StreamWriter(_playlistDictionaryPath, false))
                {
                    serializer.Serialize(streamWriter, dictionary);
                }
            }
            catch (Exception exception)
            {
                // Write errors are only logged, and the change made in memory is lost.
                Logger.WarnException("Failed to save playlist XML dictionary", exception);
            }
        }
    }
}
