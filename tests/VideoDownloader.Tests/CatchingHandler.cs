/*
 * Records each request as its address, then '?', then the body with '+' turned into spaces and
 * escapes undone, and answers 200 OK. The lock lets hits posted from several threads share the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// Keeps each posted form, decoded; nothing leaves the process.
    /// </summary>
    public class CatchingHandler : HttpMessageHandler
    {
        public readonly List<string> Forms = new List<string>();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // '+' becomes a space before unescaping, so an escaped %2B still ends up as a literal
            // '+'.
            var form = Uri.UnescapeDataString(request.Content.ReadAsStringAsync().Result.Replace('+', ' '));
            lock (Forms) Forms.Add(request.RequestUri + "?" + form);
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK));
        }
    }
}
