// Stand-in for SharpRaven, the client of the Sentry error-report service (no registry serves it):
// RavenClient writes each captured report to the program's log instead of sending it.
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using SharpRaven.Data;

namespace SharpRaven
{
    public class RavenClient
    {
        private static readonly Logger Logger = LogManager.GetLogger("ErrorReports");

        /// <summary>
        /// Tags that go with every report.
        /// </summary>
        public IDictionary<string, string> Tags { get; } = new Dictionary<string, string>();

        public string Capture(SentryEvent sentryEvent)
        {
            var id = Guid.NewGuid().ToString("N");
            Logger.Error(sentryEvent.Exception, "Report " + id + " [" + string.Join(", ", Tags.Select(tag => tag.Key + "=" + tag.Value)) + "]: " + sentryEvent.Message);
            return id;
        }
    }
}

namespace SharpRaven.Data
{
    public class SentryEvent
    {
        public SentryEvent(Exception exception)
        {
            Exception = exception;
            Message = exception?.Message;
        }

        public Exception Exception { get; }
        public string Message { get; set; }
    }
}
