/*
 * Builds a thumbnail from up to four cover images, either loaded from URLs through an
 * IThumbnailTools instance or taken from bitmaps already in memory. Each constructor first fills
 * the private list, then SetThumbnails maps it onto bindable properties. With fewer than four
 * images only the main cover is set; with four the view gets a two-by-two grid. When no image is
 * available, the list holds the noImg resource instead, so a main cover is always present.
 */
namespace VideoDownloader.CustomControls {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    using VideoDownloader.Common.ViewModels;
    using VideoDownloader.Model.Parsing;
    using Properties;

    public class MultiImageThumbnailViewModel : ViewModelBase {
        /// <summary>
        /// Only the URL constructor assigns this; the bitmap constructor leaves it null, and only
        /// the URL path calls LoadImage, which uses it.
        /// </summary>
        private readonly IThumbnailTools _tools;

        private List<Bitmap> _thumbnails;

        #region Constructors
        //первый конструктор для ссылок, второй для thumbnail'ов
        public MultiImageThumbnailViewModel(IEnumerable<string> covers, IThumbnailTools tools = null) {
            this._coverUrlCollection = covers;
            // Falls back to a new ThumbnailTools when the caller passes no tools.
            this._tools = tools ?? new ThumbnailTools();
            this.InitThumbnailsFromUrls();

            this.SetThumbnails();
        }

        public MultiImageThumbnailViewModel(IEnumerable<Bitmap> covers) {
            this._coverCollection = covers;

            this.InitThumbnails();
            this.SetThumbnails();
        }
        #endregion

        private void InitThumbnails() {
            // Bitmaps beyond the first four are ignored, and an empty input gets the placeholder.
            this._thumbnails = this._coverCollection.Take(4).ToList();
            if (_thumbnails.Count == 0) {
                _thumbnails.Add(Resources.noImg);
            }
        }

        private Bitmap LoadImage(string url) {
            // A null result marks a failed load, which InitThumbnailsFromUrls filters out.
            return _tools.LoadImage(url, null, false, null);
        }

        /// <summary>
        /// Method that initializes up to four images for thumbnail from the received collection of urls if they are available
        /// </summary>
        private void InitThumbnailsFromUrls() {
            _thumbnails = new List<Bitmap>();
            // TakeWhile is lazy and checks the count before pulling each URL, so loading stops
            // once four bitmaps are collected. Failed loads are skipped and do not count. For
            // example, with six URLs where the second fails, URLs one, three, four and five are
            // loaded and the sixth is never requested.
            foreach (var bitmap in _coverUrlCollection
                .TakeWhile(url => _thumbnails.Count != 4)
                .Select(LoadImage)
                .Where(bitmap => bitmap != null)) {
                _thumbnails.Add(bitmap);
            }

            // The placeholder guarantees at least one entry, so SetThumbnails can always read
            // index 0.
            if (_thumbnails.Count == 0) {
                _thumbnails.Add(Resources.noImg);
            }
        }

        private void SetThumbnails() {
            // The grid needs four images. With one to three, only index 0 is used, and the other
            // covers keep their earlier values, which are null on a new instance.
            if (_thumbnails.Count < 4) {
                this.MainCover = _thumbnails[0];
                this.IsFourOrMoreVideos = false;
                return;
            }

            this.MainCover = _thumbnails[0];
            this.RightTopCover = _thumbnails[1];
            this.LeftBottomCover = _thumbnails[2];
            this.RightBottomCover = _thumbnails[3];
            this.IsFourOrMoreVideos = true;
        }

        public bool IsFourOrMoreVideos {
            get {
                return this._isFourOrMoreVideos;
            }

            set {
                // Each cover and flag setter compares by reference or value and raises its
                // notification only on a real change.
                if (this._isFourOrMoreVideos == value) {
                    return;
                }

                this._isFourOrMoreVideos = value;
                this.OnPropertyChanged("IsFourOrMoreVideos");
            }
        }

        public Bitmap MainCover {
            get {
                return this._mainCover;
            }

            set {
                if (this._mainCover == value) {
                    return;
                }

                this._mainCover = value;
                this.OnPropertyChanged("MainCover");
            }
        }

        public Bitmap RightTopCover {
            get {
                return this._rightTopCover;
            }

            set {
                if (this._rightTopCover == value) {
                    return;
                }

                this._rightTopCover = value;
                this.OnPropertyChanged("RightTopCover");
            }
        }

        public Bitmap LeftBottomCover {
            get {
                return this._leftBottomCover;
            }

            set {
                if (this._leftBottomCover == value) {
                    return;
                }

                this._leftBottomCover = value;
                this.OnPropertyChanged("LeftBottomCover");
            }
        }

        public Bitmap RightBottomCover {
            get {
                return this._rightBottomCover;
            }

            set {
                if (this._rightBottomCover == value) {
                    return;
                }

                this._rightBottomCover = value;
                this.OnPropertyChanged("RightBottomCover");
            }
        }

        /// <summary>
        /// Only one of these two collections is set, depending on which constructor was used.
        /// </summary>
        private readonly IEnumerable<string> _coverUrlCollection;

        private readonly IEnumerable<Bitmap> _coverCollection;

        private Bitmap _mainCover;

        private Bitmap _rightTopCover;

        private Bitmap _leftBottomCover;

        private Bitmap _rightBottomCover;

        private bool _isFourOrMoreVideos;
    }
}
