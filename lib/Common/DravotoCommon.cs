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
    }
}
