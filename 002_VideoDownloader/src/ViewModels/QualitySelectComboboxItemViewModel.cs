/*
 * Builds the entries of a playlist quality combo box. Each item view model takes one
 * PlaylistQuality and fills its picture, name, format label and size label from the
 * PlaylistQualityExtension methods. Those methods map the five video qualities to resource image
 * keys, localized names, container formats, size labels and frame sizes, and throw
 * ArgumentException for values they do not handle. GetQualitiesCollection builds one item for each
 * video quality, highest first, for binding.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Common;
using Common.ViewModels;
using VideoDownloader.Model;

namespace VideoDownloader.ViewModels
{
    public class QualitySelectComboboxItemViewModel : ViewModelBase, IQualitySelectComboboxItemViewModel
    {
        /// <summary>
        /// All four lookups run here, so a quality outside the five video ones throws. For AUDIO,
        /// GetFormat has a case, but GetImage throws first through GetImageString.
        /// </summary>
        public QualitySelectComboboxItemViewModel(PlaylistQuality quality)
        {
            Quality = quality;
            Image = quality.GetImage();
            Name = quality.GetName();
            TopProps = quality.GetFormat();
            BottomProps = quality.GetVideoSizeString();
        }

        /// <summary>
        /// The display properties are copied from this value once; setting them later does not
        /// change Quality.
        /// </summary>
        public PlaylistQuality Quality { get; }

        private BitmapImage _image;
        public BitmapImage Image
        {
            get { return _image; }
            set
            {
                if (_image == value)
                {
                    return;
                }

                _image = value;
                OnPropertyChanged("Image");
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private string _topProps;
        public string TopProps
        {
            get
            {
                return _topProps;
            }
            set
            {
                if (_topProps == value)
                {
                    return;
                }

                _topProps = value;
                OnPropertyChanged("TopProps");
            }
        }

        private string _bottomProps;
        public string BottomProps
        {
            get
            {
                return _bottomProps;
            }
            set
            {
                if (_bottomProps == value)
                {
                    return;
                }

                _bottomProps = value;
                OnPropertyChanged("BottomProps");
            }
        }
    }

    public static class PlaylistQualityExtension
    {
        /// <summary>
        /// These are keys passed to the resource manager by GetImage; a key with no matching
        /// resource yields an empty image rather than an error.
        /// </summary>
        public static readonly string FullHDQualityImageName = "hd_video_1080";
        public static readonly string HDQualityImageName = "hd_video_720";
        public static readonly string DVDQualityImageName = "DVD_quality";
        public static readonly string TVQualityImageName = "Standart_quality";
        public static readonly string MobileQualityImageName = "_3GP_320x240";

        /// <summary>
        /// Throws ArgumentException for AUDIO and for any value not listed.
        /// </summary>
        public static string GetImageString(this PlaylistQuality quality)
        {
            switch (quality)
            {
                case PlaylistQuality.FullHD:
                    return FullHDQualityImageName;

                case PlaylistQuality.HD:
                    return HDQualityImageName;

                case PlaylistQuality.DVD:
                    return DVDQualityImageName;

                case PlaylistQuality.TV:
                    return TVQualityImageName;

                case PlaylistQuality.Mobile:
                    return MobileQualityImageName;

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Converts the GDI+ bitmap stored in the resources into a WPF BitmapImage by writing it as
        /// PNG into a memory stream and decoding that stream.
        /// </summary>
        public static BitmapImage GetImage(this PlaylistQuality quality)
        {
            var image = Properties.Resources.ResourceManager.GetObject(quality.GetImageString());

            var bitmapImage = new BitmapImage();
            // A missing resource returns a new, uninitialized BitmapImage instead of null, so
            // bindings still get an image object.
            if (image == null)
            {
                return bitmapImage;
            }

            // The cast throws InvalidCastException if the resource under that key is not a bitmap.
            var bitmap = (System.Drawing.Bitmap)image;
            var stream = new System.IO.MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            // Saving leaves the stream position at the end; rewinding to 0 lets the decoder read
            // the PNG from its start.
            stream.Position = 0;

            bitmapImage.BeginInit();
            bitmapImage.StreamSource = stream;
            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// The names are taken from DorteTra as they stand; as in GetImageString, there is no case
        /// for AUDIO.
        /// </summary>
        public static string GetName(this PlaylistQuality quality)
        {
            switch (quality)
            {
                case PlaylistQuality.FullHD:
                    return DorteTra.FullHDQuality;

                case PlaylistQuality.HD:
                    return DorteTra.HDQuality;

                case PlaylistQuality.DVD:
                    return DorteTra.DVDQuality;

                case PlaylistQuality.TV:
                    return DorteTra.TVQuality;
                    
                case PlaylistQuality.Mobile:
                    return DorteTra.MobileQuality;

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// AUDIO is the only value these mappings handle beyond the five video qualities, and only
        /// here.
        /// </summary>
        public static string GetFormat(this PlaylistQuality quality)
        {
            switch (quality)
            {
                case PlaylistQuality.FullHD:
                    return "MP4";

                case PlaylistQuality.HD:
                    return "MP4";

                case PlaylistQuality.DVD:
                    return "MP4";
                    
                case PlaylistQuality.TV:
                    return "MP4";

                case PlaylistQuality.Mobile:
                    return "3GP";

                case PlaylistQuality.AUDIO:
                    return "M4A";

                default:
                    throw new ArgumentException();
            }
        }

        public static string GetVideoSizeString(this PlaylistQuality quality)
        {
            switch (quality)
            {
                case PlaylistQuality.FullHD:
                    // The preset label is formatted into DravotoCommon.PresetSizeUpTo as its {0}
                    // argument. These strings must match the sizes in GetVideoSize.
                    return String.Format(DravotoCommon.PresetSizeUpTo, "1920x1080");

                case PlaylistQuality.HD:
                    return String.Format(DravotoCommon.PresetSizeUpTo, "1280x720");

                case PlaylistQuality.DVD:
                    return String.Format(DravotoCommon.PresetSizeUpTo, "800x480");

                case PlaylistQuality.TV:
                    return String.Format(DravotoCommon.PresetSizeUpTo, "640x360");

                case PlaylistQuality.Mobile:
                    return String.Format(DravotoCommon.PresetSizeUpTo, "320x240");

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// The width and height here match the labels in GetVideoSizeString; for example, HD gives
        /// 1280 by 720.
        /// </summary>
        public static VideoSize GetVideoSize(this PlaylistQuality quality)
        {
            switch (quality)
            {
                case PlaylistQuality.FullHD:
                    return new VideoSize(1920, 1080);

			    case PlaylistQuality.HD:
                    return new VideoSize(1280, 720);

                case PlaylistQuality.DVD:
                    return new VideoSize(800, 480);

                case PlaylistQuality.TV:
                    return new VideoSize(640, 360);

                case PlaylistQuality.Mobile:
                    return new VideoSize(320, 240);

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Each call creates new item view models, so a selection made on one collection does not
        /// carry over to another. AUDIO is not offered.
        /// </summary>
        public static ObservableCollection<IQualitySelectComboboxItemViewModel> GetQualitiesCollection()
        {
            return new ObservableCollection<IQualitySelectComboboxItemViewModel>
            {
                new QualitySelectComboboxItemViewModel(PlaylistQuality.FullHD),
                new QualitySelectComboboxItemViewModel(PlaylistQuality.HD),
                new QualitySelectComboboxItemViewModel(PlaylistQuality.DVD),
                new QualitySelectComboboxItemViewModel(PlaylistQuality.TV),
                new QualitySelectComboboxItemViewModel(PlaylistQuality.Mobile)
            };
        }
    }
}
