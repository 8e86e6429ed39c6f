/*
 * Tests the Google, Dravoto and user-behaviour analytics senders with no network: each sender gets
 * an HttpClient over CapturingHandler, which records every request's address and body and answers
 * 200. A test sends one or two events, waits with WaitFor for the n-th recorded request, and
 * compares its address and body. Google's form posts are decoded by Form, and the other senders'
 * JSON is parsed with Newtonsoft. Each test waits for its first request before sending the next,
 * so the second recorded request belongs to the second event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Analytics;
using Analytics.Dravoto;
using Analytics.Events.FVC;
using Analytics.Google;
using Analytics.UserBehaviour;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VideoDownloader.Tests
{
    public class AnalyticsSendersTests
    {
        /// <summary>
        /// Catches every request on this machine: nothing leaves the process.
        /// </summary>
        private class CapturingHandler : HttpMessageHandler
        {
            /// <summary>
            /// Holds the address and body of each request in the order they were recorded. The
            /// handler and WaitFor use it under its lock, since SendAsync records after an await
            /// and may run on another thread than the test.
            /// </summary>
            public readonly List<KeyValuePair<string, string>> Requests = new List<KeyValuePair<string, string>>();
            public int DelayMs;

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var body = await request.Content.ReadAsStringAsync();
                // The body is read before the delay and the entry is added after it, so with
                // DelayMs set (500 in the shutdown test) a request counts only once it has fully
                // gone through.
                await Task.Delay(DelayMs);
                lock (Requests) Requests.Add(new KeyValuePair<string, string>(request.RequestUri.ToString(), body));
                return new HttpResponseMessage(HttpStatusCode.OK);
            }

            public KeyValuePair<string, string> WaitFor(int count)
            {
                // Polls for up to 5000 ms and fails the test if fewer than count requests arrive.
                // Count is 1-based, so WaitFor(2) returns Requests[1].
                Assert.True(SpinWait.SpinUntil(() => { lock (Requests) return Requests.Count >= count; }, 5000));
                lock (Requests) return Requests[count - 1];
            }
        }

        /// <summary>
        /// Turns a url-encoded body into fields: "v=1&amp;el=a+b%21" gives v "1" and el "a b!",
        /// because '+' becomes a space before unescaping. A key sent twice makes ToDictionary
        /// throw.
        /// </summary>
        private static Dictionary<string, string> Form(string body) =>
            body.Split('&').Select(p => p.Split('='))
                .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1].Replace('+', ' ')));

        [Fact]
        public void GoogleSend_PostsEventForm_LabelOnlyWhenGiven()
        {
            var handler = new CapturingHandler();
            var sender = new GoogleAnalyticsSender(new HttpClient(handler), "client-1");

            // Send returns true for a mapped event. The expected form pins the protocol version,
            // hit type, tracking id, the client id given to the constructor, and the event's
            // category, action and label, with 9 sent as text.
            Assert.True(sender.Send(new FeedbackSentEvent(9)));
            var request = handler.WaitFor(1);
            Assert.Equal("http://www.google-analytics.com/collect", request.Key);
            Assert.Equal(new Dictionary<string, string>
            {
                ["v"] = "1", ["t"] = "event", ["tid"] = "UA-00000000-10", ["cid"] = "client-1",
                ["ec"] = "NPS", ["ea"] = "send_feedback", ["el"] = "9",
            }, Form(request.Value));

            Assert.True(sender.Send(new FeedbackBannerShownEvent()));
            var form = Form(handler.WaitFor(2).Value);
            Assert.Equal("show_banner", form["ea"]);
            // The banner event has no label, so the el field is left out rather than sent empty.
            Assert.False(form.ContainsKey("el"));
        }

        [Fact]
        public void GoogleSend_PriceClick_CategoryFollowsWatermarkFlag()
        {
            var handler = new CapturingHandler();
            var sender = new GoogleAnalyticsSender(new HttpClient(handler), "c");

            sender.Send(new GoldPackPayPalUnlimitedClickEvent(true));
            var form = Form(handler.WaitFor(1).Value);
            // The event's bool picks the category (true gives Custom Watermark, false gives Sales
            // Pipeline). The event type alone fixes the action and the payment label, paypal or
            // card.
            Assert.Equal(new[] { "Custom Watermark", "gold_19_price_selected", "paypal" }, new[] { form["ec"], form["ea"], form["el"] });

            sender.Send(new GoldPackFastSpringOneYearClickEvent(false));
            form = Form(handler.WaitFor(2).Value);
            Assert.Equal(new[] { "Sales Pipeline", "gold_9_price_selected", "card" }, new[] { form["ec"], form["ea"], form["el"] });
        }

        [Fact]
        public void GoogleSend_ParsingFailure_GoesToItsTrackingId_UrlLabelTrimmedTo500()
        {
            var handler = new CapturingHandler();
            // The address is 21 + 600 = 621 characters, so the label must come out cut to its
            // first 500.
            var url = "http://video.example/" + new string('a', 600);

            new GoogleAnalyticsSender(new HttpClient(handler), "c").Send(new YoutubeParsingFailedEvent(url, "boom"));

            var form = Form(handler.WaitFor(1).Value);
            Assert.Equal(new[] { "UA-00000000-48", "ParsingErrors", "parse" }, new[] { form["tid"], form["ec"], form["ea"] });
            Assert.Equal(url.Substring(0, 500), form["el"]);
        }

        [Fact]
        public void GoogleShutdown_WaitsForRequestsInFlight()
        {
            var handler = new CapturingHandler { DelayMs = 500 };
            var sender = new GoogleAnalyticsSender(new HttpClient(handler), "c");

            sender.Send(new FeedbackBannerClosedEvent());
            // Runs while the request is still in its 500 ms delay. The handler records the request
            // only after that delay, so the list holds one entry afterwards only if shutdown
            // waited for it.
            sender.HandleApplicationShutdown();

            lock (handler.Requests) Assert.Single(handler.Requests);
        }

        [Fact]
        public void DravotoSend_PostsJsonToBackendUrl_NullDescriptionLeftOut()
        {
            var handler = new CapturingHandler();
            var sender = new DravotoAnalyticsSender(new HttpClient(handler), "http://127.0.0.1:1/writer", "user-1");

            Assert.True(sender.Send(new ConvertWithFileEvent(new { size = 10 })));
            var request = handler.WaitFor(1);
            Assert.Equal("http://127.0.0.1:1/writer", request.Key);
            // DeepEquals compares parsed trees, so key order and spacing in the posted JSON don't
            // matter.
            Assert.True(JToken.DeepEquals(
                JObject.Parse("{\"user_guid\":\"user-1\",\"event_type\":\"convert_with\",\"event_description\":{\"size\":10}}"),
                JObject.Parse(request.Value)));

            // A null description leaves event_description out altogether.
            Assert.True(sender.Send(new OpenWithFileEvent(null)));
            Assert.True(JToken.DeepEquals(
                JObject.Parse("{\"user_guid\":\"user-1\",\"event_type\":\"open_with\"}"),
                JObject.Parse(handler.WaitFor(2).Value)));
        }

        [Fact]
        public void UserBehaviourSend_PostsOneRecordArray_LabelEmptyUnlessGiven()
        {
            var handler = new CapturingHandler();
            var sender = new UserBehaviourAnalyticsSender(new HttpClient(handler), "user-1", "session-1", "DE");

            Assert.True(sender.Send(new FvcOpenedEvent()));
            var request = handler.WaitFor(1);
            Assert.Equal("http://staging-analytic-users.example/events_receiver.php", request.Key);
            // The body is an array of one record. An event with no label sends EventLabel as an
            // empty string.
            Assert.True(JToken.DeepEquals(
                JArray.Parse("[{\"UserId\":\"user-1\",\"SessionId\":\"session-1\",\"EventName\":\"Open FVC\",\"EventLabel\":\"\",\"UserCountry\":\"DE\"}]"),
                JArray.Parse(request.Value)));

            Assert.True(sender.Send(new GoldPackShowPurchaseFromCustomWatermarkEvent()));
            var record = JArray.Parse(handler.WaitFor(2).Value).Single();
            Assert.Equal("Show GoldPack purchase form", (string)record["EventName"]);
            Assert.Equal("From CustomerWatermark notification popup", (string)record["EventLabel"]);
            Assert.Equal("DE", (string)record["UserCountry"]);
        }

        [Fact]
        public void Send_UnmappedEvent_ReturnsFalseAndPostsNothing()
        {
            var handler = new CapturingHandler();
            var client = new HttpClient(handler);
            var senders = new IAnalyticsSender[]
            {
                new GoogleAnalyticsSender(client, "c"),
                new DravotoAnalyticsSender(client, "http://127.0.0.1:1/writer", "u"),
                new UserBehaviourAnalyticsSender(client, "u", "s", "DE"),
            };

            Assert.All(senders, s => Assert.False(s.Send(new UnmappedEvent())));
            // Gives any request that a sender might start in the background 100 ms to reach the
            // handler before the list is checked as empty.
            Thread.Sleep(100);
            Assert.Empty(handler.Requests);
        }

        /// <summary>
        /// An event with no members of its own, which none of the three senders maps.
        /// </summary>
        private class UnmappedEvent : IEvent { }
    }
}
