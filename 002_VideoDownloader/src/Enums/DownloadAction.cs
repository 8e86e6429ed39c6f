/*
 * Lists the download actions and three size units, and reads a unit from text regardless of case.
 */
namespace VideoDownloader.Enums
{
    public enum DownloadAction
    {
        NotSelected,
        DownoadOnly,
        ConvertOnly,
        Both,
        Download,
        ExtractAudio,
        DownloadAndConvert
    }

    public enum InputSize
    {
        Bytes,
        Kilobytes,
        Megabytes
    }

    public static class InputSizeExtensions
    {
        /// <summary>
        /// The receiver's own value plays no part. For example, "MegaBytes" lowers to "megabytes"
        /// and gives Megabytes, while any unmatched text, empty included, gives Kilobytes. A null
        /// string throws from ToLowerInvariant.
        /// </summary>
        public static InputSize FromString(this InputSize inputSize, string sourceString)
        {
            string lowerString = sourceString.ToLowerInvariant();
            switch (lowerString)
            {
                case "bytes":
                    return InputSize.Bytes;
                case "kilobytes":
                    return InputSize.Kilobytes;
                case "megabytes":
                    return InputSize.Megabytes;
            }

            return InputSize.Kilobytes;
        }

        
    }

}
