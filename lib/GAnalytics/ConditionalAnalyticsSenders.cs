using System;
using System.Collections.Generic;
using GAnalytics.Common;
using GAnalytics.Parameters;

namespace GAnalytics
{
    /// <summary>
    /// Hands a collector to those that send through it.
    /// </summary>
    public interface IAnalyticsCollectorProvider
    {
        AnalyticsCollectorBase GetInstance();
    }

    /// <summary>
    /// Passes hits on to the collector it wraps only while its condition holds, asked at every
    /// send.
    /// </summary>
    public class ConditionAnalyticsSender : AnalyticsCollectorBase
    {
        private readonly AnalyticsCollectorBase _collector;
        private readonly Func<bool> _condition;

        public ConditionAnalyticsSender(AnalyticsCollectorBase collector, Func<bool> condition,
            IDictionary<ApplicationEvents, Func<IParameter>> mapping, IDictionary<ApplicationEvents, ParamsFunc> mappingWithParams)
            : base(mapping, mappingWithParams)
        {
            _collector = collector;
            _condition = condition;
        }

        public override void Send(IParameter parameter)
        {
            if (_condition())
            {
                _collector.Send(parameter);
            }
        }
    }

    /// <summary>
    /// Sends only when the user allowed statistics both when it was built and at the send.
    /// </summary>
    public class UserAllowedAnalyticsSender : ConditionAnalyticsSender
    {
        public UserAllowedAnalyticsSender(AnalyticsCollectorBase collector, bool isAllowed, Func<bool> isAllowedNow,
            IDictionary<ApplicationEvents, Func<IParameter>> mapping)
            : base(collector, () => isAllowed && isAllowedNow(), mapping, null)
        {
        }
    }
}
