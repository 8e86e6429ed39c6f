/*
 * Decides whether to show the video duration limit for a set of links. It returns false outright
 * when either free-mode toggle is on. Otherwise it needs four things: a link longer than three
 * minutes, one-click download mode off, the premium pack not activated and the unlimited-downloads
 * gift not obtained.
 */
using RalsaBex;
using Monetization.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Toggling;

namespace VideoDownloader.Monetization
{
    public class VideoDurationConstraint : IVideoDurationConstraint
    {
        private readonly IOptions _options;
        private readonly IGift _unlimitedDownloadsGift;
        private readonly Func<bool> _isOneClickDownloadModeEnabled;
        private readonly TimeSpan _durationConstraint = TimeSpan.FromMinutes(3);

        public VideoDurationConstraint(IOptions options, IGift unlimitedDownloadsGift, Func<bool> isOneClickDownloadModeEnabled)
        {
            _options = options;
            _unlimitedDownloadsGift = unlimitedDownloadsGift;
            _isOneClickDownloadModeEnabled = isOneClickDownloadModeEnabled;
        }

        public bool NeedToShow<T>(IEnumerable<T> links, Func<T, TimeSpan> extractTrackTimeSpanDuration)
        {
            if (Configuration.IsEnabled<FreeFvdConfigToggle>() || Configuration.IsEnabled<FreeFvdForWebDownloaderConfigToggle>()) return false;

            // Any stops at the first link over the limit, and an empty sequence gives false. A
            // link of exactly 3:00 does not count; 3:01 does.
            return links.Any(link => extractTrackTimeSpanDuration(link) > _durationConstraint)
                && !_isOneClickDownloadModeEnabled()
                && !_options.PremiumPackActivated
                && !_unlimitedDownloadsGift.IsObtained;
        }
    }
}
