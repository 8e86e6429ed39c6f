/*
 * Hands out blank bitmaps for the library's site icons. Each property builds a new image on every
 * read: 16x16 through Blank, and 32x32 for the three big ones. No picture is shared between
 * callers.
 */
using System.Drawing;

namespace Common.Properties
{
    /// <summary>
    /// The library's site icons. The tree holds none of them, so each is a blank placeholder:
    /// 16x16, and 32x32 for the big ones.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Two reads of the same property give two distinct Bitmap objects. Each is a disposable
        /// GDI+ image owned by the caller that received it, so keeping one image means reading it
        /// once and holding on to it.
        /// </summary>
        public static Bitmap _break => Blank();
        public static Bitmap comedycentral => Blank();
        public static Bitmap dailymotion => Blank();
        public static Bitmap facebook => Blank();
        public static Bitmap google => Blank();
        public static Bitmap hulu => Blank();
        public static Bitmap jizzhut => Blank();
        public static Bitmap liveleak => Blank();
        public static Bitmap megaporn => Blank();
        public static Bitmap megavideo => Blank();
        public static Bitmap metacafe => Blank();
        public static Bitmap mtv => Blank();
        public static Bitmap myvideo => Blank();
        public static Bitmap nicovideo => Blank();
        public static Bitmap photobucket => Blank();
        public static Bitmap pornhub => Blank();
        public static Bitmap pornotube => Blank();
        public static Bitmap redtube => Blank();
        public static Bitmap southparkstudios => Blank();
        public static Bitmap stupid => Blank();
        public static Bitmap thedailyshow => Blank();
        public static Bitmap tube8 => Blank();
        public static Bitmap veoh => Blank();
        public static Bitmap vevo => Blank();
        public static Bitmap vimeo => Blank();
        public static Bitmap xhamster => Blank();
        public static Bitmap xnxx => Blank();
        public static Bitmap xvideos => Blank();
        public static Bitmap youjizz => Blank();
        public static Bitmap youporn => Blank();
        public static Bitmap youtube => Blank();

        /// <summary>
        /// The big icons are built in place rather than through Blank, which has only the 16x16
        /// size.
        /// </summary>
        public static Bitmap vkontakteBig => new Bitmap(32, 32);
        public static Bitmap mailBig => new Bitmap(32, 32);
        public static Bitmap yandexBig => new Bitmap(32, 32);

        /// <summary>
        /// This one method fixes the size for all 31 small icons.
        /// </summary>
        private static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }
    }
}
