/*
 * Stores a video's info, its link list, a duration and a button type string once, then passes them
 * in that order to a new QualitySelectViewModel on each create call.
 */
using System;
using System.Collections.Generic;
using VideoDownloader.Model.Parsing;
using VideoDownloader.ViewModels;
using FMDownloaderSDK;

namespace VideoDownloader.Facades
{
    public class QualitySelectViewModelFacade
    {
        AbstractInfo _videoInfo;
        List<Link> _links;
		TimeSpan _duration;
        string _buttonType;

        public QualitySelectViewModelFacade(AbstractInfo videoInfo, List<Link> links, TimeSpan duration, string buttonType)
        {
            _videoInfo = videoInfo;
            _links = links;
			_duration = duration;
            _buttonType = buttonType;
        }

        /// <summary>
        /// Each call builds a separate view model, and because the fields are set only in the
        /// constructor, every call gets the same arguments.
        /// </summary>
        public QualitySelectViewModel CreateQualitySelectViewModel()
        {
            return new QualitySelectViewModel(_videoInfo, _links, _duration, _buttonType);
        }
    }
}
