using System.Drawing;
using System.IO;
using System.Net;

namespace VideoDownloader.Model
{
    /// <summary>
    /// Loads covers: from a page's thumbnail address, or from the file a saved task keeps.
    /// </summary>
    public class ThumbnailTools
    {
        /// <summary>
        /// Null when there is no such file.
        /// </summary>
        public static Bitmap LoadThumbnailFromDisk(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }

            return FromBytes(File.ReadAllBytes(path));
        }

        /// <summary>
        /// Null when the address gives no picture.
        /// </summary>
        public Bitmap LoadImage(string url)
        {
            try
            {
                using (var client = new WebClient())
                {
                    return FromBytes(client.DownloadData(url));
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private static Bitmap FromBytes(byte[] bytes)
        {
            // A copy, so the picture does not hang on the stream it was read from.
            using (var stream = new MemoryStream(bytes))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }
    }
}
