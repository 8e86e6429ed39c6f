using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GAnalytics.GAnalytics;
using VideoDownloader.Models;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// Hits are caught by a handler in GAnalyticsAsyncCollector's client; nothing reaches out.
    /// </summary>
    public class GAnalyticsTests : IDisposable
    {
        private class CapturingHandler : HttpMessageHandler
        {
            public readonly List<Dictionary<string, string>> Hits = new List<Dictionary<string, string>>();

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var fields = request.Content.ReadAsStringAsync().Result.Split('&').Select(field => field.Split('='))
                    .ToDictionary(pair => pair[0], pair => WebUtility.UrlDecode(pair[1]));
                lock (Hits) Hits.Add(fields);
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK));
            }
        }

        private readonly CapturingHandler _handler = new CapturingHandler();
        private readonly HttpClient _originalClient = GAnalyticsAsyncCollector.HttpClient;

        public GAnalyticsTests()
        {
            GAnalyticsAsyncCollector.HttpClient = new HttpClient(_handler);
        }

        public void Dispose()
        {
            GAnalyticsAsyncCollector.HttpClient = _originalClient;
        }

        [Fact]
        public void SendEventHit_PostsEventHitOfItsCategory()
        {
            var collector = GAnalyticsAsyncCollector.Create("UA-00000000-1", "client-1", () => true);

            new GAnalyticsCategorizedCollector(collector, "Premium Pack").SendEventHit("show_speed_box");

            var hit = Assert.Single(_handler.Hits);
            Assert.Equal("1", hit["v"]);
            Assert.Equal("UA-00000000-1", hit["tid"]);
            Assert.Equal("client-1", hit["cid"]);
            Assert.Equal("event", hit["t"]);
            Assert.Equal("Premium Pack", hit["ec"]);
            Assert.Equal("show_speed_box", hit["ea"]);
        }

        [Fact]
        public void UsageStatisticsSitesSender_PostsDomainAndSubdomain()
        {
            var collector = GAnalyticsAsyncCollector.Create("UA-00000000-1", "client-1", () => true);

            new UsageStatisticsSitesSender(collector).Send("https://m.youtube.com/watch?v=1");

            var hit = Assert.Single(_handler.Hits);
            Assert.Equal("Download sites", hit["ec"]);
            Assert.Equal("youtube.com", hit["ea"]);
            Assert.Equal("m", hit["el"]);
        }

        [Fact]
        public void Collector_WhileDisabled_SendsNothing()
        {
            var collector = GAnalyticsAsyncCollector.Create("UA-00000000-1", "client-1", () => false);

            new GAnalyticsCategorizedCollector(collector, "Premium Pack").SendEventHit("show_speed_box");

            Assert.Empty(_handler.Hits);
        }
    }
}
