/*
 * Maps application events to Google Analytics hits. Each dictionary is built on first request and
 * the cached instance is returned afterwards. Only the remove-branding banner event has a plain
 * mapping, and the parametrized mapping starts empty.
 */
using System;
using System.Collections.Generic;
using GAnalytics;
using GAnalytics.Common;
using GAnalytics.Parameters;
using GAnalytics.Parameters.Events;

namespace VideoDownloader.Models.Analytics
{
    public class FvdAnalyticsMappings
    {
        private Dictionary<ApplicationEvents, Func<IParameter>> _gaMapping;
        private Dictionary<ApplicationEvents, AnalyticsCollectorBase.ParamsFunc> _gaParametrizedMapping;

        public IDictionary<ApplicationEvents, Func<IParameter>> GetGoogleAnalyticsMapping()
        {
            // Each value is a factory, so every call to it yields a fresh EventHit rather than a
            // shared one.
            return _gaMapping ??
                        (_gaMapping = new Dictionary<ApplicationEvents, Func<IParameter>>
                        {
                            {ApplicationEvents.ShowRemoveBrandingBannerPositive, () => new EventHit("Paid Pack", "show_banner")}
                        });
        }

        public IDictionary<ApplicationEvents, AnalyticsCollectorBase.ParamsFunc> GetGoogleAnalyticsParametrizedMapping()
        {
            return _gaParametrizedMapping ??
                   (_gaParametrizedMapping = new Dictionary<ApplicationEvents, AnalyticsCollectorBase.ParamsFunc>());
        }  
    }
}
