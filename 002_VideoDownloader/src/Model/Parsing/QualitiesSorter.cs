using System.Collections.Generic;
using System.Linq;
using VideoDownloader.Enums;

namespace VideoDownloader.Model.Parsing
{
    /// <summary>
    /// Orders the qualities of a video for the pickers, best first.
    /// </summary>
    public static class QualitiesSorter
    {
        /// <summary>
        /// Highest frame first; of equal frames, MP4 before the other containers.
        /// </summary>
        public static List<Link> SortByResolutionAndFormat(IList<Link> links)
        {
            return links.OrderByDescending(link => link.DownloadInfo.m_video.Height)
                .ThenBy(link => link.VideoType == VideoFormat.MP4 ? 0 : 1)
                .ToList();
        }

        public static List<Link> SortByResolution(IEnumerable<Link> links)
        {
            return links.OrderByDescending(link => link.DownloadInfo.m_video.Height).ToList();
        }
    }
}
