/*
 * Builds, on first request, an analytics collector made of three layers. The innermost is a
 * sessioned collector created with the tracking id and with the user id, application short name
 * and version from ApplicationSettings. It is wrapped in a user-allowed sender and then in a
 * condition sender. Each layer gets the constructor's event mappings and a delegate that reads
 * IsStatisticsInstalled again on each call; the user-allowed layer also gets the flag's value at
 * build time.
 */
using System;
using System.Collections.Generic;

using Common;
using Common.Statistics;
using GAnalytics;
using GAnalytics.Common;
using GAnalytics.GAnalytics;
using GAnalytics.Parameters;

namespace RalsaBex.Statistics
{
    public class VideoDurationConstraintAnalyticsCollectorProvider : IAnalyticsCollectorProvider
    {
        private readonly IDictionary<ApplicationEvents, Func<IParameter>> _gaMapping;
        private readonly IDictionary<ApplicationEvents, AnalyticsCollectorBase.ParamsFunc> _gaMappingWithParams;
        private AnalyticsCollectorBase _collector;

        public VideoDurationConstraintAnalyticsCollectorProvider(
            IDictionary<ApplicationEvents, Func<IParameter>> gaMapping, 
            IDictionary<ApplicationEvents, AnalyticsCollectorBase.ParamsFunc> gaMappingWithParams)
        {
            _gaMapping = gaMapping;
            _gaMappingWithParams = gaMappingWithParams;
        }

        public AnalyticsCollectorBase GetInstance()
        {
          // The result is cached in _collector, so later calls return the same instance. Changes
          // to ApplicationSettings made after the first call do not rebuild it.
          return _collector ?? (_collector = new ConditionAnalyticsSender(
          new UserAllowedAnalyticsSender(
              SessionedGAnalyticsCollector.Create(
                  "UA-XXXXXXXX-XX",
                  ApplicationSettings.Instance.UserID.ToString(),
                  ApplicationSettings.Instance.CurrentApplicationShortName,
                  ApplicationSettings.Instance.Version,
                  () => ApplicationSettings.Instance.IsStatisticsInstalled,
                  _gaMapping,
                  _gaMappingWithParams),
              ApplicationSettings.Instance.IsStatisticsInstalled,
              () => ApplicationSettings.Instance.IsStatisticsInstalled,
              _gaMapping),
          () => ApplicationSettings.Instance.IsStatisticsInstalled,
          _gaMapping,
          _gaMappingWithParams));
        }
    }
}
