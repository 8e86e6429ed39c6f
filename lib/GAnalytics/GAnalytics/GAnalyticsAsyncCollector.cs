/*
 * Posts analytics hits to Google Analytics as form fields, gated by a condition asked at every
 * send. Send builds each body from version, tracking id and client id, then GetSessionFields, then
 * the hit's own fields. It may log each body to a given collection and may send a pending page
 * visit once, before the first hit. SessionedGAnalyticsCollector overrides GetSessionFields to add
 * the application name and version, and marks the first hit as the session start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using GAnalytics.Common;
using GAnalytics.Parameters;

namespace GAnalytics.GAnalytics
{
    /// <summary>
    /// Posts each hit to Google Analytics without waiting for the answer, and only while its
    /// condition holds; the condition is asked at every send.
    /// </summary>
    public class GAnalyticsAsyncCollector : AnalyticsCollectorBase
    {
        private const string CollectUrl = "https://www.google-analytics.com/collect";

        /// <summary>
        /// Shared by every collector; tests give it a handler of their own.
        /// </summary>
        public static HttpClient HttpClient { get; set; } = new HttpClient();

        private readonly string _trackingId;
        private readonly string _clientId;
        private readonly Func<bool> _isEnabled;
        /// <summary>
        /// Gets the encoded body of each hit posted; null unless the second Create supplies it.
        /// </summary>
        private ICollection<string> _sentHits;
        /// <summary>
        /// Pending page visit; it is set to null once used, so it is sent at most once.
        /// </summary>
        private Func<IParameter> _visitPageParamsFunc;

        protected GAnalyticsAsyncCollector(string trackingId, string clientId, Func<bool> isEnabled,
            IDictionary<ApplicationEvents, Func<IParameter>> mapping, IDictionary<ApplicationEvents, ParamsFunc> mappingWithParams)
            : base(mapping, mappingWithParams)
        {
            _trackingId = trackingId;
            _clientId = clientId;
            _isEnabled = isEnabled;
        }

        public static GAnalyticsAsyncCollector Create(string trackingId, string clientId, Func<bool> isEnabled)
        {
            return new GAnalyticsAsyncCollector(trackingId, clientId, isEnabled, null, null);
        }

        /// <summary>
        /// A collector that also keeps each hit it posts in observableCollection, and posts the page visit that
        /// visitPageParamsFunc gives before its first hit; either may be null.
        /// </summary>
        public static GAnalyticsAsyncCollector Create(string trackingId, string clientId, Func<bool> isEnabled,
            ICollection<string> observableCollection, Func<IParameter> visitPageParamsFunc)
        {
            return new GAnalyticsAsyncCollector(trackingId, clientId, isEnabled, null, null)
            {
                _sentHits = observableCollection,
                _visitPageParamsFunc = visitPageParamsFunc
            };
        }

        /// <summary>
        /// A failed post is dropped.
        /// </summary>
        public override void Send(IParameter parameter)
        {
            // When the condition is false, nothing is sent and a pending page visit stays pending
            // for a later send.
            if (!_isEnabled())
                return;

            if (_visitPageParamsFunc != null)
            {
                // The field is cleared before the nested Send, so that call skips this branch. The
                // visit hit therefore goes out once, ahead of the caller's hit.
                var visitPage = _visitPageParamsFunc;
                _visitPageParamsFunc = null;
                Send(visitPage());
            }

            // Fields keep this order, for example v=1&tid=…&cid=…&an=…&av=…&sc=start and then the
            // hit's own fields.
            var fields = new[]
            {
                new KeyValuePair<string, string>("v", "1"),
                new KeyValuePair<string, string>("tid", _trackingId),
                new KeyValuePair<string, string>("cid", _clientId)
            }.Concat(GetSessionFields()).Concat(parameter.GetFields()).ToList();
            var content = new FormUrlEncodedContent(fields);
            // Reads the same encoded body that is posted below.
            _sentHits?.Add(content.ReadAsStringAsync().Result);
            // Not awaited, so Send returns before the server answers. Reading task.Exception marks
            // a failure as observed, so it is silently dropped.
            HttpClient.PostAsync(CollectUrl, content).ContinueWith(task => task.Exception);
        }

        /// <summary>
        /// Adds nothing in the base collector.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<string, string>> GetSessionFields()
        {
            return Enumerable.Empty<KeyValuePair<string, string>>();
        }
    }

    /// <summary>
    /// Adds the application name and version to every hit and starts the session with the first.
    /// </summary>
    public class SessionedGAnalyticsCollector : GAnalyticsAsyncCollector
    {
        private readonly string _applicationName;
        private readonly string _applicationVersion;
        /// <summary>
        /// Set once the start marker has been emitted, so only one hit carries it.
        /// </summary>
        private bool _sessionStarted;

        private SessionedGAnalyticsCollector(string trackingId, string clientId, string applicationName, string applicationVersion, Func<bool> isEnabled,
            IDictionary<ApplicationEvents, Func<IParameter>> mapping, IDictionary<ApplicationEvents, ParamsFunc> mappingWithParams)
            : base(trackingId, clientId, isEnabled, mapping, mappingWithParams)
        {
            _applicationName = applicationName;
            _applicationVersion = applicationVersion;
        }

        public static SessionedGAnalyticsCollector Create(string trackingId, string clientId, string applicationName, string applicationVersion, Func<bool> isEnabled,
            IDictionary<ApplicationEvents, Func<IParameter>> mapping, IDictionary<ApplicationEvents, ParamsFunc> mappingWithParams)
        {
            return new SessionedGAnalyticsCollector(trackingId, clientId, applicationName, applicationVersion, isEnabled, mapping, mappingWithParams);
        }

        protected override IEnumerable<KeyValuePair<string, string>> GetSessionFields()
        {
            yield return new KeyValuePair<string, string>("an", _applicationName);
            yield return new KeyValuePair<string, string>("av", _applicationVersion);
            // The iterator body runs only when enumerated; ToList in Send does that. So the flag
            // flips during the first Send, and that first hit is the page visit when one is
            // pending.
            if (!_sessionStarted)
            {
                _sessionStarted = true;
                yield return new KeyValuePair<string, string>("sc", "start");
            }
        }
    }
}
