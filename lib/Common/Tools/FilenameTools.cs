using System.IO;
using System.Linq;

namespace Common.Tools
{
    public static class FilenameTools
    {
        /// <summary>
        /// Creates the folder, with its parents, when it is missing.
        /// </summary>
        public static void EnsureFolder(string folder)
        {
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// A title as a file name: the characters that Windows allows in no file name are dropped.
        /// </summary>
        public static string RemoveInvalidCharsFromFileName(string fileName)
        {
            return new string(fileName.Where(c => c >= ' ' && "\\/:*?\"<>|".IndexOf(c) < 0).ToArray()).Trim();
        }
    }
}
