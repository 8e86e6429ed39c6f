/*
 * Reads a string-keyed playlist dictionary and adds entries that map a playlist id to an output
 * directory.
 */
using Common;

namespace VideoDownloader.Services
{
   public interface IPlaylistXmlReader
   {
       SerializableDictionary<string, string> GetPlaylistDictionary();
       void AddPlaylistToPlaylistDictionary(string id, string outputDirectory);
   }
}
