using System;
using System.IO;
using FMDownloaderSDK;
using VideoDownloader.Enums;

namespace VideoDownloader.Model.Parsing
{
    /// <summary>
    /// One quality of a video as the pickers show it: the media link with its frame, size and
    /// formats. Links order by frame height, then by size.
    /// </summary>
    [Serializable]
    public class Link : IComparable<Link>
    {
        public Link(QualityInfo downloadInfo, TimeSpan duration)
        {
            DownloadInfo = downloadInfo;
            Duration = duration;
        }

        public QualityInfo DownloadInfo { get; }

        public TimeSpan Duration { get; }

        public VideoSize VideoSize
        {
            get
            {
                return DownloadInfo.m_video.Width == 0 && DownloadInfo.m_video.Height == 0
                    ? VideoSize.Empty
                    : new VideoSize(DownloadInfo.m_video.Width, DownloadInfo.m_video.Height);
            }
        }

        /// <summary>
        /// In kilobytes; 0 when the page does not tell.
        /// </summary>
        public double Size
        {
            get { return DownloadInfo.m_size / 1024.0; }
        }

        /// <summary>
        /// The container, told by the extension of the media link.
        /// </summary>
        public VideoFormat VideoType
        {
            get
            {
                switch (Path.GetExtension(new Uri(DownloadInfo.m_url).AbsolutePath).ToLowerInvariant())
                {
                    case ".mp4":
                        return VideoFormat.MP4;
                    case ".flv":
                        return VideoFormat.FLV;
                    case ".3gp":
                        return VideoFormat.GP3;
                    default:
                        return VideoFormat.Unknown;
                }
            }
        }

        public AudioFormat AudioType
        {
            get { return DownloadInfo.m_codecID.ToAudioFormat(); }
        }

        public int CompareTo(Link other)
        {
            var byHeight = DownloadInfo.m_video.Height.CompareTo(other.DownloadInfo.m_video.Height);
            return byHeight != 0 ? byHeight : DownloadInfo.m_size.CompareTo(other.DownloadInfo.m_size);
        }
    }
}
