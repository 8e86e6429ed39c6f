/*
 * Decides whether the duration-limit upsell applies. Both checks return false when
 * FreeFvdConfigToggle is enabled or the premium pack is activated. NeedToShow also requires a link
 * longer than three minutes and one-click mode turned off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaBex;
using Toggling;

namespace VideoDownloader.Monetization
{
    public class VideoDurationConstraintMonetization
    {
        private readonly IOptions _options;
        private readonly Func<bool> _isOneClickDownloadModeEnabled;
        private readonly TimeSpan _durationConstraint = TimeSpan.FromMinutes(3);

        public VideoDurationConstraintMonetization(IOptions options, Func<bool> isOneClickDownloadModeEnabled)
        {
            _options = options;
            _isOneClickDownloadModeEnabled = isOneClickDownloadModeEnabled;
        }

        public bool NeedToShow<T>(IEnumerable<T> links, Func<T,TimeSpan> extractTrackTimeSpanDuration)
        {
            if (Configuration.IsEnabled<FreeFvdConfigToggle>()) return false;
            // For example, durations of 2:00 and 3:30 give true because 3:30 is over 3:00, but
            // exactly 3:00 does not count. The mode delegate is called only after a long link is
            // found.
            return links.Any(link => extractTrackTimeSpanDuration(link) > _durationConstraint) &&
                   !_isOneClickDownloadModeEnabled() && !_options.PremiumPackActivated;
        }

        public bool IsApplicable()
        {
            if (Configuration.IsEnabled<FreeFvdConfigToggle>()) return false;
            return !_options.PremiumPackActivated;
        }
    }
}
