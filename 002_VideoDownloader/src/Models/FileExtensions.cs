/*
 * Names the supported media extensions and turns one of them into a file dialog filter.
 */
namespace VideoDownloader.Models
{
    public static class FileExtensions
    {
        public const string Extension_AAC = ".aac";
        public const string Extension_AMR = ".amr";
        public const string Extension_MP3 = ".mp3";
        public const string Extension_FLV = ".flv";
        public const string Extension_MP4 = ".mp4";
        public const string Extension_3GP = ".3gp";
        public const string Extension_AVI = ".avi";
        public const string Extension_MKV = ".mkv";

        /// <summary>
        /// Builds "NAME|*" for the matched extension and appends the extension, so ".mp4" gives
        /// "MP4|*.mp4", the description|pattern pair that file dialogs take. Matching is exact and
        /// case-sensitive, so ".MP4", null or any other text yields an empty string.
        /// </summary>
        public static string GetDialogFilter(string extension)
        {
            string extensionFilter;
            switch (extension)
            {
                case Extension_FLV:
                    extensionFilter = "FLV|*";
                    break;
                case Extension_MP4:
                    extensionFilter = "MP4|*";
                    break;
                case Extension_3GP:
                    extensionFilter = "3GP|*";
                    break;
                case Extension_AVI:
                    extensionFilter = "AVI|*";
                    break;
                case Extension_MKV:
                    extensionFilter = "MKV|*";
                    break;
                case Extension_AAC:
                    extensionFilter = "AAC|*";
                    break;
                case Extension_AMR:
                    extensionFilter = "AMR|*";
                    break;
                case Extension_MP3:
                    extensionFilter = "MP3|*";
                    break;
                default:
                    extensionFilter = string.Empty;
                    break;
            }

            if (!string.IsNullOrEmpty(extensionFilter))
            {
                return string.Format(extensionFilter + "{0}", extension);
            }

            return string.Empty;
        }
    }
}
