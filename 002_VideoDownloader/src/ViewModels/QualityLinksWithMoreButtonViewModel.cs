/*
 * Holds the quality choices for one video as a short list that first shows one link and can be
 * expanded to all of them. The links are sorted highest first. The last selected quality from the
 * user settings, or else the top link, is shown and selected. ShowMoreQualitiesCommand then
 * appends the rest in sorted order and hides the button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Settings;
using Common.ViewModels;
using Common.Commands;

namespace VideoDownloader.ViewModels
{
    public class QualityLinksWithMoreButtonViewModel : QualityLinksViewModelBase
    {
        public QualityLinksWithMoreButtonViewModel(List<Link> links, IUserSettings userSettings)
            : base(IsNeedToShowVideoSize(links))
        {
            InitializeOriginalLinks(links, userSettings);
        }

        private void InitializeOriginalLinks(List<Link> links, IUserSettings userSettings)
        {            
            // The reversed comparison sorts the caller's own list in place, highest first. An
            // empty list makes First below throw.
            links.Sort((first,second) => second.CompareTo(first));

            foreach (var link in links)
            {
                _allQualities.Add(link);
            }

            // Exactly one link is shown at first: the remembered one if it is found, else the
            // first after sorting.
            GetLastSelectedLink(_allQualities, userSettings).Do(
                link => _qualitiesToShow.Add(link),
                () => _qualitiesToShow.Add(_allQualities.First())
                );
            SelectedLink = _qualitiesToShow.First();
        }

        public ObservableCollection<Link> QualitiesToShow
        {
            get { return _qualitiesToShow; }
        }

        private bool _canShowMoreQualities = true;
        public bool CanShowMoreQualities
        {
            get { return _canShowMoreQualities; }
            set
            {
                if (_canShowMoreQualities == value)
                {
                    return;
                }

                _canShowMoreQualities = value;
                OnPropertyChanged("CanShowMoreQualities");
            }
        }

        private ICommand _showMoreQualitiesCommand;
        public ICommand ShowMoreQualitiesCommand
        {
            get { return _showMoreQualitiesCommand ?? (_showMoreQualitiesCommand = new DelegateCommand(ShowMoreQualities)); }
        }

        /// <summary>
        /// Contains skips the link already shown, so it keeps its place at the top and the rest
        /// follow in sorted order; running this again adds nothing.
        /// </summary>
        private void ShowMoreQualities()
        {
            foreach (var quality in _allQualities)
            {
                if (!QualitiesToShow.Contains(quality))
                {
                    QualitiesToShow.Add(quality);
                }
            }
            CanShowMoreQualities = false;
        }

        private readonly List<Link> _allQualities = new List<Link>();
        private readonly ObservableCollection<Link> _qualitiesToShow = new ObservableCollection<Link>();

        /// <summary>
        /// Returns the full sorted list, not only the links currently shown.
        /// </summary>
        public override List<Link> Links
        {
            get { return _allQualities; }
        }
    }
}
