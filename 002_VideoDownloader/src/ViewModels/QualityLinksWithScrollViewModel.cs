/*
 * Splits a video's quality links into a main list and a list of extra qualities for a scrolling
 * view. With at most goodQualitiesCount links (7 by default), every link goes to OriginalLinks,
 * sorted highest first. With more, the links ordered by QualitiesSorter are cut after that count;
 * the kept part is re-sorted by resolution and the remainder becomes UselessQualitiesLinks. The
 * selected link comes from the user settings or falls back to the first main link, and Links joins
 * both lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VideoDownloader.Model;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels
{
    public class QualityLinksWithScrollViewModel : QualityLinksViewModelBase
    {
        private readonly int _goodQualitiesCount;
        private ObservableCollection<Link> _originalLinks;
        private ObservableCollection<Link> _uselessQualitiesLinks;

        /// <summary>
        /// Example with the default of 7: 10 links give 7 main links, 3 extra links and
        /// HasUselessQualities true, while exactly 7 links give 7 main links and no extra ones.
        /// </summary>
        public QualityLinksWithScrollViewModel(List<Link> links, IUserSettings userSettings, int goodQualitiesCount = 7)
            : base(IsNeedToShowVideoSize(links))
        {
            _goodQualitiesCount = goodQualitiesCount;

            InitializeLinks(links);

            SetSelectedLink(links, userSettings);
            // Has to run after InitializeLinks, because the two collections are null before it.
            // Union keeps the main links first and drops duplicates.
            Links = OriginalLinks.Union(UselessQualitiesLinks).ToList();
        }

        /// <summary>
        /// The remembered link is looked up among all passed links, not only OriginalLinks, so it
        /// may be one of the extra links. The fallback throws when OriginalLinks is empty.
        /// </summary>
        private void SetSelectedLink(List<Link> links, IUserSettings userSettings)
        {
            GetLastSelectedLink(links, userSettings)
                .Do(link => SelectedLink = link,
                    () => SelectedLink = OriginalLinks.First()
                );
        }

        private void InitializeLinks(List<Link> links)
        {
            _originalLinks = new ObservableCollection<Link>();
            _uselessQualitiesLinks = new ObservableCollection<Link>();

            if (IsTooManyQualities(links))
            {
                SortQualitiesNewStyle(links);
            }
            else
            {
                SortQualitiesLikeIn80s(links);
            }

            HasUselessQualities = _uselessQualitiesLinks.Any();
        }

        private bool IsTooManyQualities(IList<Link> links)
        {
            return links.Count > _goodQualitiesCount;
        }

        private void SortQualitiesNewStyle(IList<Link> links)
        {
            var allSorted = QualitiesSorter.SortByResolutionAndFormat(links);
            // The order from SortByResolutionAndFormat decides which links count as good;
            // SortByResolution only sets the display order of the kept ones.
            var goodQualities = allSorted.Take(_goodQualitiesCount).ToList();
            var uselessQualities = allSorted.Skip(_goodQualitiesCount);

            foreach (Link goodLink in QualitiesSorter.SortByResolution(goodQualities))
            {
                _originalLinks.Add(goodLink);
            }
            foreach (Link uselessLink in uselessQualities)
            {
                _uselessQualitiesLinks.Add(uselessLink);
            }
        }

        private void SortQualitiesLikeIn80s(List<Link> links)
        {
            SortQualitiesBasedOnFrameSizeAndFileSize(links);

            foreach (var link in links)
            {
                _originalLinks.Add(link);
            }
        }

        private static void SortQualitiesBasedOnFrameSizeAndFileSize(List<Link> links)
        {
            // The reversed comparison sorts the caller's list in place, highest first, so the
            // caller sees the new order.
            links.Sort((first, second) => second.CompareTo(first));
        }

        private bool _hasUselessQualities;
        public bool HasUselessQualities
        {
            get { return _hasUselessQualities; }
            set
            {
                if (_hasUselessQualities == value)
                {
                    return;
                }

                _hasUselessQualities = value;
                OnPropertyChanged("HasUselessQualities");
            }
        }

        public ObservableCollection<Link> OriginalLinks
        {
            get { return _originalLinks; }
        }

        public ObservableCollection<Link> UselessQualitiesLinks
        {
            get { return _uselessQualitiesLinks; }
        }

        public override List<Link> Links { get; }
    }
}
