using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using FMDownloaderSDK;
using VideoDownloader.Model.TaskParameter;

namespace VideoDownloader.Model.History
{
    /// <summary>
    /// A finished download as the history shows it: its page (and its playlist's page, for a
    /// playlist's video), its file, when it ended and its cover.
    /// </summary>
    public class HistoryItem
    {
        public HistoryItem(ISubtaskInfo info, Bitmap cover, string anotherUrl = null)
        {
            Record = new HistoryRecord
            {
                Title = info.Title,
                Url = info.Url,
                AnotherUrl = anotherUrl,
                SiteId = info.SiteID,
                IsAdult = info.IsAdult,
                Duration = info.Duration,
                OutputPath = info.OutputName,
                Size = File.Exists(info.OutputName) ? new FileInfo(info.OutputName).Length / 1024.0 : 0,
                Time = DateTime.Now
            };
            if (cover != null)
            {
                using (var stream = new MemoryStream())
                {
                    cover.Save(stream, ImageFormat.Png);
                    Record.Thumbnail = stream.ToArray();
                }
            }
        }

        internal HistoryItem(HistoryRecord record)
        {
            Record = record;
        }

        /// <summary>
        /// What the history file keeps of the item.
        /// </summary>
        internal HistoryRecord Record { get; }

        public string Title => Record.Title;
        public string Url => Record.Url;

        /// <summary>
        /// The playlist's page of a playlist's video; null for a single video.
        /// </summary>
        public string AnotherUrl => Record.AnotherUrl;

        public SiteID SiteId => Record.SiteId;
        public bool IsAdult => Record.IsAdult;
        public TimeSpan Duration => Record.Duration;
        public string OutputPath => Record.OutputPath;

        /// <summary>
        /// Kilobytes.
        /// </summary>
        public double Size => Record.Size;

        public DateTime Time => Record.Time;

        /// <summary>
        /// The cover; null when the download had none.
        /// </summary>
        public BitmapSource Thumbnail
        {
            get
            {
                if (Record.Thumbnail == null) return null;
                var image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = new MemoryStream(Record.Thumbnail);
                image.EndInit();
                return image;
            }
        }
    }

    /// <summary>
    /// The data of a history item, free of WPF types, so that it serializes where WPF doesn't
    /// run.
    /// </summary>
    [Serializable]
    internal class HistoryRecord
    {
        public string Title;
        public string Url;
        public string AnotherUrl;
        public SiteID SiteId;
        public bool IsAdult;
        public TimeSpan Duration;
        public string OutputPath;
        public double Size;
        public DateTime Time;
        public byte[] Thumbnail;
    }
}
