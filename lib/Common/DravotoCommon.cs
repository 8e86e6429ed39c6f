/*
 * Fixed English interface texts exposed as static read-only properties. They hold a format pattern
 * whose placeholder takes a frame size, login window titles for each site, and message-box titles
 * and texts about links, opening files and free disk space.
 */
namespace Common
{
    /// <summary>
    /// The library's texts.
    /// </summary>
    public static class DravotoCommon
    {
        /// <summary>
        /// A frame size limit, as "up to 1280x720".
        /// </summary>
        public static string PresetSizeUpTo => "up to {0}";

        /// <summary>
        /// Login window titles, one for each site.
        /// </summary>
        public static string WndTitleLoginFacebook => "Log in to Facebook";
        public static string WndTitleLoginYoutube => "Log in to YouTube";
        public static string WndTitleLoginNicovideo => "Log in to Niconico";
        public static string WndTitleLoginVkontakte => "Log in to VK";
        public static string WndTitleLoginYandex => "Log in to Yandex";
        public static string WndTitleLoginMailRu => "Log in to Mail.ru";
        public static string CapsLockIsTurnOn => "Caps Lock is on";
        public static string AboutMsgTitleLinkError => "Link error";
        public static string AboutMsgTextLinkError => "could not be opened.";
        public static string MsgTitleOpeningError => "Opening error";
        public static string MsgTextOpeningError => "The file could not be opened.";
        public static string MsgTitleNoFile => "No file";
        public static string MsgTextNoFile => "The file is not there any more.";
        /// <summary>
        /// One shared title with two texts: one for the output folder's disk and one for the
        /// temporary folder's disk.
        /// </summary>
        public static string MsgTitleNoFreeSpace => "Not enough free space";
        public static string MsgTextNoFreeSpaceOnOutputPath => "There is not enough free space on the disk of the output folder.";
        public static string MsgTextNoFreeSpaceOnTempPath => "There is not enough free space on the disk of the temporary folder.";
    }
}
