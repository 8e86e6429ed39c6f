// Stands for the maker's site-scraping SDK FMDownloaderSDK, which is not available here: the info
// types that a parsed page gives, with only the members that the program uses.
using System;
using System.Collections.Generic;

namespace FMDownloaderSDK
{
    /// <summary>
    /// Takes each kind of info a page can give.
    /// </summary>
    public interface IInfoVisitor
    {
        void Visit(SingleVideoInfo info);
        void Visit(ListVideoInfo info);
        void Visit(ListListVideoInfo info);
        void Visit(UserChannelInfo info);
        void Visit(FullEpisodeInfo info);
    }

    /// <summary>
    /// What a page shows: its address, title, thumbnail, site and id.
    /// </summary>
    [Serializable]
    public abstract class AbstractInfo
    {
        public string m_url;
        public string m_title;
        public string m_thumbnail;
        public SiteID m_siteID;
        public string m_redirectUrl;
        public string m_videoID;

        public abstract void Visit(IInfoVisitor visitor);
    }

    /// <summary>
    /// One video: its media links as qualities, its duration in seconds and what the page says of
    /// it.
    /// </summary>
    [Serializable]
    public class SingleVideoInfo : AbstractInfo
    {
        public double m_duration;
        public DateTime m_date;
        public string m_description;
        public int m_views;
        public List<QualityInfo> VideoLink = new List<QualityInfo>();
        public QualityInfo AudioLink;

        public override void Visit(IInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// A playlist: a page that links to several video pages.
    /// </summary>
    [Serializable]
    public class ListVideoInfo : AbstractInfo
    {
        public List<SingleVideoInfo> m_videoInfo = new List<SingleVideoInfo>();

        public override void Visit(IInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// A list of playlists.
    /// </summary>
    [Serializable]
    public class ListListVideoInfo : AbstractInfo
    {
        public List<ListVideoInfo> m_listInfo = new List<ListVideoInfo>();

        public override void Visit(IInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// The videos of a user's channel.
    /// </summary>
    [Serializable]
    public class UserChannelInfo : AbstractInfo
    {
        public ListVideoInfo m_videoInfo = new ListVideoInfo();

        public override void Visit(IInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// A full episode given in several parts.
    /// </summary>
    [Serializable]
    public class FullEpisodeInfo : AbstractInfo
    {
        public List<SingleVideoInfo> m_videoInfo = new List<SingleVideoInfo>();

        public override void Visit(IInfoVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// One media link of a video: where it is, its id, its size in bytes (0 when the page does not
    /// tell) and its frame.
    /// </summary>
    [Serializable]
    public class QualityInfo
    {
        public string m_url;
        public int m_qualityID;
        public long m_size;
        public CodecID m_codecID;
        public VideoFrame m_video;
    }

    /// <summary>
    /// The frame size of a video stream; 0 when unknown.
    /// </summary>
    [Serializable]
    public struct VideoFrame
    {
        public int Width;
        public int Height;
    }

    /// <summary>
    /// The audio qualities that VideoDownloader.Enums.AudioFormatExtensions tells apart.
    /// </summary>
    public enum QualityID
    {
        AUDIO_40,
        AUDIO_HQ_56,
        AUDIO_LQ_16,
        AUDIO_AAC_24,
        AUDIO_AAC_32,
        AUDIO_AAC_48,
        AUDIO_AAC_64,
        AUDIO_AAC_96,
        AUDIO_AAC_128,
        AUDIO_AAC_160,
        AUDIO_AAC_192
    }

    /// <summary>
    /// The codec of a media link, as far as the page tells it.
    /// </summary>
    public enum CodecID
    {
        Unknown,
        MPEGAUDIO,
        AAC,
        SMA1,
        SWB1
    }
}
