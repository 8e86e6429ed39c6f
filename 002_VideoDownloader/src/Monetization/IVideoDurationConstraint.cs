/*
 * Decides from a list of links of any type whether to show something, reading each link's duration
 * through the supplied extractor.
 */
using System;
using System.Collections.Generic;
using FMDownloaderSDK;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Monetization
{
    public interface IVideoDurationConstraint
    {
        bool NeedToShow<T>(IEnumerable<T> links, Func<T, TimeSpan> extractTrackTimeSpanDuration);
    }
}
