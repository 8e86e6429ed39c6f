using System;
using System.IO;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Parsing;

namespace VideoDownloader.Model
{
    /// <summary>
    /// The kind of file a task writes: a downloaded video of a playlist quality, a conversion
    /// result, or the audio alone.
    /// </summary>
    [Serializable]
    public class OutputType
    {
        public static readonly OutputType M4A = new OutputType(".m4a", ConversionType.None);
        public static readonly OutputType Unknown = new OutputType(string.Empty, ConversionType.None);

        private readonly string _extension;
        private readonly ConversionType _conversionType;

        private OutputType(string extension, ConversionType conversionType)
        {
            _extension = extension;
            _conversionType = conversionType;
        }

        public static OutputType FromPlaylistQuality(PlaylistQuality quality)
        {
            return quality == PlaylistQuality.SoundOnly
                ? M4A
                : new OutputType("." + ViewModels.PlaylistQualityExtension.GetFormat(quality).ToLowerInvariant(), ConversionType.None);
        }

        /// <summary>
        /// A video kept as downloaded takes the extension of its media link, MP4 when it has none.
        /// </summary>
        public static OutputType FromLink(Link link)
        {
            var extension = Path.GetExtension(new Uri(link.DownloadInfo.m_url).AbsolutePath).ToLowerInvariant();
            return new OutputType(string.IsNullOrEmpty(extension) ? ".mp4" : extension, ConversionType.None);
        }

        public static OutputType FromConversionType(ConversionType conversionType)
        {
            return new OutputType("." + conversionType.ToString().ToLowerInvariant(), conversionType);
        }

        /// <summary>
        /// The extension with its dot, as ".mp4"; empty when unknown.
        /// </summary>
        public string GetFileExtension()
        {
            return _extension;
        }

        /// <summary>
        /// The type as "MP4".
        /// </summary>
        public string GetFileTypeUpperCase()
        {
            return _extension.TrimStart('.').ToUpperInvariant();
        }

        /// <summary>
        /// The conversion that gives this type; None for a file kept as downloaded.
        /// </summary>
        public ConversionType ToConversionType()
        {
            return _conversionType;
        }
    }
}
