/*
 * Carries a target file format with its video and audio codec strings, all fixed at construction.
 */
namespace VideoDownloader.Models
{
    public class CodecParameter
    {
        public string AudioStr { get; private set; }
        public string VideoStr { get; private set; }
        public string FileFormat { get; private set; }

        /// <summary>
        /// The arguments run format, video, audio, which differs from the order of the properties
        /// above.
        /// </summary>
        public CodecParameter(string fileFormat, string video, string audio)
        {
            FileFormat = fileFormat;
            AudioStr = audio;
            VideoStr = video;
        }
    }
}
