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
        /// Builds an open/save dialog filter from a known extension, e.g. ".mp4" gives "MP4|*.mp4";
        /// matching is exact and case-sensitive, and any other input gives an empty string.
        /// </summary>
        public static string GetDialogFilter(string extension)
        {
            string extenstionFilter;
            switch (extension)
            {
                case Extension_FLV:
                    extenstionFilter = "FLV|*";
                    break;
                case Extension_MP4:
                    extenstionFilter = "MP4|*";
                    break;
                case Extension_3GP:
                    extenstionFilter = "3GP|*";
                    break;
                case Extension_AVI:
                    extenstionFilter = "AVI|*";
                    break;
                case Extension_MKV:
                    extenstionFilter = "MKV|*";
                    break;
                case Extension_AAC:
                    extenstionFilter = "AAC|*";
                    break;
                case Extension_AMR:
                    extenstionFilter = "AMR|*";
                    break;
                case Extension_MP3:
                    extenstionFilter = "MP3|*";
                    break;
                default:
                    extenstionFilter = string.Empty;
                    break;
            }

            if (!string.IsNullOrEmpty(extenstionFilter))
            {
                return string.Format(extenstionFilter + "{0}", extension);
            }

            return string.Empty;
        }
    }
}
