using System.Drawing;
using System.Resources;

namespace VideoDownloader.Properties
{
    /// <summary>
    /// The program's pictures. The tree holds none of them, so each is a blank placeholder, and
    /// the resource set that ResourceManager reads by name holds no pictures yet.
    /// </summary>
    internal static class Resources
    {
        internal static ResourceManager ResourceManager { get; } = new ResourceManager("VideoDownloader.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap video => Blank(16);
        internal static Bitmap audio => Blank(16);
        internal static Bitmap privateVideo => Blank(16);
        internal static Bitmap fvd_24 => Blank(24);
        internal static Bitmap TaskPopupIconOK => Blank(16);
        internal static Bitmap TaskPopupIconError => Blank(16);
        internal static Bitmap youtubeBig => Blank(32);
        internal static Bitmap facebookBig => Blank(32);
        internal static Bitmap NicovideoBig => Blank(32);

        private static Bitmap Blank(int size)
        {
            return new Bitmap(size, size);
        }
    }
}
