using System;
using GAnalytics;

namespace VideoDownloader.Monetization.Packs.Abstract
{
    /// <summary>
    /// An add-on pack that can describe itself, install, and report when installation finishes.
    /// </summary>
    public interface IPack
    {
        void LearnMore();

        /// <summary>
        /// Install  the pack.
        /// </summary>
        /// <param name="googleAnalyticsCategorizedCollector">Collector for analytics events.</param>
        /// <param name="owner">Optional owner of the install form.</param>
        void Install(GAnalytics.GAnalytics.IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector, object owner = null);

        /// <summary>
        /// Raised once installation has finished.
        /// </summary>
        event EventHandler InstallComplete;
    }
}
