using System.Collections.Generic;
using System.Linq;
using VideoDownloader.Model.Parsing;

namespace VideoDownloader.Model.Conversion
{
    /// <summary>
    /// Estimates file sizes in kilobytes from durations and bit rates.
    /// </summary>
    public class OutputSizeEstimator : IOutputSizeEstimator
    {
        private const double AudioKilobitsPerSecond = 128;

        private static readonly Dictionary<PlaylistQuality, double> DefaultKilobitsPerSecond = new Dictionary<PlaylistQuality, double>
        {
            { PlaylistQuality.FullHD, 4000 },
            { PlaylistQuality.HD, 2500 },
            { PlaylistQuality.DVD, 1200 },
            { PlaylistQuality.TV, 700 },
            { PlaylistQuality.Mobile, 250 },
            { PlaylistQuality.AUDIO, AudioKilobitsPerSecond }
        };

        private readonly IDictionary<PlaylistQuality, double> _kilobitsPerSecond;

        /// <summary>
        /// The bit rate of each playlist quality; null takes the usual rates.
        /// </summary>
        public OutputSizeEstimator(IDictionary<PlaylistQuality, double> kilobitsPerSecond)
        {
            _kilobitsPerSecond = kilobitsPerSecond ?? DefaultKilobitsPerSecond;
        }

        /// <summary>
        /// The size of videos of these durations in seconds at a playlist quality; an MP3
        /// conversion keeps the audio alone.
        /// </summary>
        public double DefaultVideoSize(IEnumerable<double> durations, PlaylistQuality quality, ConversionType conversionType)
        {
            var rate = conversionType == ConversionType.MP3 ? AudioKilobitsPerSecond : _kilobitsPerSecond[quality];
            return durations.Sum() * rate / 8;
        }

        public double AudioSize(IEnumerable<Link> links)
        {
            return links.Sum(link => link.Duration.TotalSeconds) * AudioKilobitsPerSecond / 8;
        }

        /// <summary>
        /// A conversion keeps about the size of what was downloaded, but MP3 keeps the audio alone.
        /// </summary>
        public double VideoSize(IEnumerable<Link> links, ConversionType conversionType)
        {
            return conversionType == ConversionType.MP3 ? AudioSize(links) : links.Sum(link => link.Size);
        }
    }
}
