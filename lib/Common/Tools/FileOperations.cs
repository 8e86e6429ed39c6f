using System.IO;
using System.Threading;

namespace Common.Tools
{
    public static class FileOperations
    {
        /// <summary>
        /// Deletes a file, trying again while another process holds it, for up to the given
        /// milliseconds; false when it is still there.
        /// </summary>
        public static bool RemoveFile(string path, int timeoutMilliseconds)
        {
            for (var waited = 0; ; waited += 50)
            {
                try
                {
                    File.Delete(path);
                    return true;
                }
                catch (IOException)
                {
                    if (waited >= timeoutMilliseconds) return false;
                    Thread.Sleep(50);
                }
            }
        }
    }
}
