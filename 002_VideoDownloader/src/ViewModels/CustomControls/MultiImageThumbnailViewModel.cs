/*
 * Builds the images for a thumbnail grid of up to four covers, either by loading them from URLs
 * through an IThumbnailTools or by taking bitmaps already in memory. Each constructor fills
 * _thumbnails first and then calls SetThumbnails, which needs the list to be non-empty. Both fill
 * paths therefore add the noImg resource when nothing usable was found. SetThumbnails fills all
 * four cover properties and sets IsFourOrMoreVideos only when four images exist. Otherwise only
 * MainCover is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using Common.ViewModels;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Properties;

namespace VideoDownloader.ViewModels.CustomControls
{
    public class MultiImageThumbnailViewModel : ViewModelBase
    {
        private bool _isFourOrMoreVideos;
        private Bitmap _mainCover;
        private Bitmap _rightTopCover;
        private Bitmap _leftBottomCover;
        private Bitmap _rightBottomCover;
        private readonly IEnumerable<string> _coverUrlCollection;
        private readonly IEnumerable<Bitmap> _coverCollection;
        private List<Bitmap> _thumbnails;
        private readonly IThumbnailTools _tools;

        public MultiImageThumbnailViewModel(IEnumerable<string> covers, IThumbnailTools tools = null)
        {
            _coverUrlCollection = covers;
            // Falls back to a new ThumbnailTools when no tools object is injected.
            _tools = tools ?? new ThumbnailTools();
            InitThumbnailsFromUrls();
            SetThumbnails();
        }

        public MultiImageThumbnailViewModel(IEnumerable<Bitmap> covers)
        {
            // _tools stays null on this path, which is fine because InitThumbnails never loads
            // anything.
            _coverCollection = covers;
            InitThumbnails();
            SetThumbnails();
        }

        /// <summary>
        /// Keeps at most four bitmaps; like the URL path, an empty sequence gets the placeholder.
        /// </summary>
        private void InitThumbnails()
        {
            _thumbnails = _coverCollection.Take(4).ToList();
            if (_thumbnails.Count == 0)
            {
                _thumbnails.Add(Resources.noImg);
            }
        }

        private Bitmap LoadImage(string url)
        {
            // Used as the Select target in InitThumbnailsFromUrls, where a null result is dropped
            // rather than counted.
            return _tools.LoadImage(url, (CookieContainer)null, false, null);
        }
        
        private void InitThumbnailsFromUrls()
        {
            _thumbnails = new List<Bitmap>();

            var urlClosuredCollection = _coverUrlCollection;
            // The query is lazy, and the foreach below adds each bitmap before the next URL is
            // pulled, so this predicate sees the growing count. Loading stops after four
            // successful loads, and failed loads don't count. For example, with URLs a to f where
            // b returns null, a, b, c, d and e are fetched, and f is never requested.
            var limitedUrlNumberCollection = urlClosuredCollection.TakeWhile(url => _thumbnails.Count != 4);
            var coverCollection = limitedUrlNumberCollection.Select(LoadImage).Where(bitmap => bitmap != null);

            foreach (var cover in coverCollection)
            {
                _thumbnails.Add(cover);
            }

            // Guarantees at least one entry so SetThumbnails can always read index zero.
            if (_thumbnails.Count == 0)
            {
                _thumbnails.Add(Resources.noImg);
            }
        }

        private void SetThumbnails()
        {
            // With one to three images, only the first is shown, so two or three covers still give
            // a single-image thumbnail.
            if (_thumbnails.Count < 4)
            {
                MainCover = _thumbnails[0];
                IsFourOrMoreVideos = false;
                return;
            }

            MainCover = _thumbnails[0];
            RightTopCover = _thumbnails[1];
            LeftBottomCover = _thumbnails[2];
            RightBottomCover = _thumbnails[3];

            IsFourOrMoreVideos = true;
        }

        public bool IsFourOrMoreVideos
        {
            get { return _isFourOrMoreVideos; }
            set
            {
                if (_isFourOrMoreVideos == value)
                    return;

                _isFourOrMoreVideos = value;
                OnPropertyChanged("IsFourOrMoreVideos");
            }
        }

        public Bitmap MainCover
        {
            get { return _mainCover; }
            set
            {
                // Bitmap has no == overload, so this compares references, and the same bitmap
                // assigned again raises no notice.
                if (_mainCover == value)
                    return;

                _mainCover = value;
                OnPropertyChanged("MainCover");
            }
        }

        public Bitmap RightTopCover
        {
            get { return _rightTopCover; }
            set
            {
                if (_rightTopCover == value) 
                    return;

                _rightTopCover = value;
                OnPropertyChanged("RightTopCover");
            }
        }

        public Bitmap LeftBottomCover
        {
            get { return _leftBottomCover; }
            set
            {
                if (_leftBottomCover == value)
                    return;

                _leftBottomCover = value;
                OnPropertyChanged("LeftBottomCover");
            }
        }

        public Bitmap RightBottomCover
        {
            get { return _rightBottomCover; }
            set
            {
                if (_rightBottomCover == value) 
                    return;

                _rightBottomCover = value;
                OnPropertyChanged("RightBottomCover");
            }
        }
    }
}
