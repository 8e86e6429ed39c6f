/*
 * Holds one picture for each supported video height, loaded from the app's resources when the
 * object is built, and returns the one that matches a VideoHeight value.
 */
namespace VideoDownloader.Models
{
    using System.Drawing;
    using Enums;
    using Properties;

    public class VideoSizePicture
    {
        public Bitmap _180P { get; private set; }
        public Bitmap _240P { get; private set; }
        public Bitmap _360P { get; private set; }
        public Bitmap _480P { get; private set; }
        public Bitmap _720P { get; private set; }
        public Bitmap _1080P { get; private set; }
        public Bitmap _4K { get; private set; }

        /// <summary>
        /// All seven pictures are read here once, and the setters are private, so the lookup below
        /// only hands out these stored references.
        /// </summary>
        public VideoSizePicture()
        {
            _180P = Resources._180;
            _240P = Resources._240;
            _360P = Resources._360;
            _480P = Resources._480;
            _720P = Resources._720;
            _1080P = Resources._1080;
            _4K = Resources._4K;
        }

        public Bitmap GetByVideoHeight(VideoHeight height)
        {
            switch (height)
            {
                case VideoHeight._180p:
                    return _180P;

                case VideoHeight._240p:
                    return _240P;

                case VideoHeight._360p:
                    return _360P;

                case VideoHeight._480p:
                    return _480P;

                case VideoHeight._720p:
                    return _720P;

                case VideoHeight._1080p:
                    return _1080P;

                case VideoHeight._4K:
                    return _4K;

                // An unknown height falls back to the 180p picture, so the lookup returns null
                // only if a resource itself is null.
                default:
                    return _180P;
            }
        }
    }
}
