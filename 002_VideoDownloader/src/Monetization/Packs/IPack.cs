using System;
using GAnalytics;

namespace VideoDownloader.Monetization.Packs
{
    public interface IPack
    {
        void LearnMore();
        /// <summary>
        /// Owner may be a Window; anything else uses the main window.
        /// </summary>
        void Install(GAnalytics.GAnalytics.IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, object owner = null);
        event EventHandler InstallComplete;
    }
}
