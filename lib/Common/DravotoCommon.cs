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

        public static string MsgTitleOpeningError => "Opening error";
        public static string MsgTextOpeningError => "The file could not be opened.";
        public static string MsgTitleNoFile => "No file";
        public static string MsgTextNoFile => "The file is not there any more.";
    }
}
