/*
 * Abstract base for view models that offer a list of quality links. It holds the selected link and
 * a flag for showing video sizes, raising change notifications only when a value really changes.
 * Subclasses supply the links and use two helpers: one finds the link matching the user's last
 * chosen quality, and one tells whether any link has a known size.
 */
using System.Collections.Generic;
using System.Linq;
using Common.ViewModels;
using GoCartMonad;
using VideoDownloader.Model;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels
{
    public abstract class QualityLinksViewModelBase : ViewModelBase
    {
        private Link _selectedLink;
        private bool _showVideoSize;
        
        public abstract List<Link> Links { get; }

        protected QualityLinksViewModelBase(bool needToShowVideoSize)
        {
            // Goes through the setter, so passing false raises no notification because the field
            // already starts false.
            ShowVideoSize = needToShowVideoSize;
        }

        /// <summary>
        /// Find returns the first link whose quality ID matches, or null when none does or the list
        /// is empty, and that result is wrapped in a Maybe.
        /// </summary>
        protected Maybe<Link> GetLastSelectedLink(List<Link> links, IUserSettings userSettings)
        {
            var quality = userSettings.LastSelectedQuality;
            return new Maybe<Link>(links.ToList().Find(link => link.DownloadInfo.m_qualityID == quality));
        }

        /// <summary>
        /// True when at least one link has a size other than Empty; an empty list gives false.
        /// </summary>
        protected static bool IsNeedToShowVideoSize(List<Link> links)
        {
            return links.Any(link => link.VideoSize != VideoSize.Empty);
        }

        public Link SelectedLink
        {
            get { return _selectedLink; }
            set
            {
                // Compared by reference, so a distinct but equal Link still replaces the selection
                // and raises the notification.
                if (ReferenceEquals(_selectedLink, value))
                {
                    return;
                }
                _selectedLink = value;
                OnPropertyChanged("SelectedLink");
            }
        }

        public bool ShowVideoSize
        {
            get { return _showVideoSize; }
            set
            {
                if (_showVideoSize == value)
                {
                    return;
                }
                _showVideoSize = value;
                OnPropertyChanged("ShowVideoSize");
            }
        }
    }
}
