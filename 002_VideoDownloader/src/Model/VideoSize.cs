namespace VideoDownloader.Model
{
    /// <summary>
    /// A frame size in pixels; Empty stands for a size that is not known.
    /// </summary>
    public class VideoSize
    {
        public static readonly VideoSize Empty = new VideoSize(0, 0);

        public VideoSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }
}
