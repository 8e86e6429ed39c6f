using System;
using System.Collections.Generic;
using GAnalytics.Common;
using GAnalytics.Parameters;

namespace GAnalytics
{
    /// <summary>
    /// A collector of Google Analytics hits: sends a hit as given, or the hit an application event
    /// maps to.
    /// </summary>
    public abstract class AnalyticsCollectorBase
    {
        /// <summary>
        /// Builds the hit of an application event from the values sent with it.
        /// </summary>
        public delegate IParameter ParamsFunc(params object[] args);

        private readonly IDictionary<ApplicationEvents, Func<IParameter>> _mapping;
        private readonly IDictionary<ApplicationEvents, ParamsFunc> _mappingWithParams;

        protected AnalyticsCollectorBase(IDictionary<ApplicationEvents, Func<IParameter>> mapping,
            IDictionary<ApplicationEvents, ParamsFunc> mappingWithParams)
        {
            _mapping = mapping;
            _mappingWithParams = mappingWithParams;
        }

        public abstract void Send(IParameter parameter);

        /// <summary>
        /// An event the mapping does not name throws KeyNotFoundException.
        /// </summary>
        public void Send(ApplicationEvents applicationEvent)
        {
            Send(_mapping[applicationEvent]());
        }

        public void Send(ApplicationEvents applicationEvent, params object[] args)
        {
            Send(_mappingWithParams[applicationEvent](args));
        }
    }
}
