/*
 * Turns a parsed address into the page-kind name that statistics report, and collects the distinct
 * lower-case title words of every video found by visiting a parsed result and each list it holds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FMDownloaderSDK;

namespace Common
{
    public static class InfoExtensions
    {
        /// <summary>
        /// What kind of page an address is, as statistics report it.
        /// </summary>
        public static string GetUrlType(this AbstractInfo info)
        {
            // The tests run in this order and the first match wins. "is" also matches derived
            // types, and anything else, null included, reports "Video".
            if (info is ListVideoInfo) return "Playlist";
            if (info is ListListVideoInfo) return "PlaylistOfPlaylists";
            if (info is UserChannelInfo) return "Channel";
            if (info is FullEpisodeInfo) return "Episode";
            return "Video";
        }
    }

    /// <summary>
    /// Gathers the words of the titles of the videos it visits, each once.
    /// </summary>
    public class KeyWordsFromInfo : IInfoVisitor
    {
        private readonly List<string> _keywords = new List<string>();

        public bool HasKeywords() => _keywords.Count > 0;

        public string Keywords() => string.Join(",", _keywords);

        public void Visit(SingleVideoInfo info) => Add(info.m_title);

        public void Visit(ListVideoInfo info) => info.m_videoInfo.ForEach(Visit);

        public void Visit(ListListVideoInfo info) => info.m_listInfo.ForEach(Visit);

        public void Visit(UserChannelInfo info) => Visit(info.m_videoInfo);

        public void Visit(FullEpisodeInfo info) => info.m_videoInfo.ForEach(Visit);

        private void Add(string title)
        {
            // Splitting on runs of non-word characters leaves an empty piece at a leading or
            // trailing separator, and that piece is dropped. "Hello, World! hello" gives "hello"
            // and "world", so Keywords() returns "hello,world".
            foreach (var word in Regex.Split(title ?? string.Empty, @"\W+").Where(word => word.Length > 0).Select(word => word.ToLowerInvariant()))
            {
                if (!_keywords.Contains(word)) _keywords.Add(word);
            }
        }
    }
}
