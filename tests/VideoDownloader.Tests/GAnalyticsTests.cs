/*
 * Tests the analytics collectors by swapping GAnalyticsAsyncCollector's static HttpClient for one
 * whose handler parses each posted body into fields. The tests cover a categorized event hit, the
 * download-site hit, and an application event sent through the mapped collector with statistics on
 * and then off. They also cover the super-sale funnel's events and a sales pipeline that sends
 * nothing. Hits are asserted right after the calls, with no waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common;
using GAnalytics.Common;
using GAnalytics.GAnalytics;
using RalsaBex.Statistics;
using VideoDownloader.Models;
using VideoDownloader.Models.Analytics;
using VideoDownloader.Monetization.Packs;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// Hits are caught by a handler in GAnalyticsAsyncCollector's client; nothing reaches out.
    /// </summary>
    public class GAnalyticsTests : IDisposable
    {
        /// <summary>
        /// Splits each body on '&amp;' and '=' and URL-decodes the values into a map keyed by field
        /// name; a field sent twice would make ToDictionary throw.
        /// </summary>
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
        /// <summary>
        /// The client in place before the test, restored in Dispose because the property is static
        /// and so outlives this test.
        /// </summary>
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

            // The collector's category becomes ec and the action becomes ea. Protocol version 1
            // and the event hit type are added by the collector.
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

            // The host splits into its domain, sent as ea, and the leading subdomain, sent as el.
            new UsageStatisticsSitesSender(collector).Send("https://m.youtube.com/watch?v=1");

            var hit = Assert.Single(_handler.Hits);
            Assert.Equal("Download sites", hit["ec"]);
            Assert.Equal("youtube.com", hit["ea"]);
            Assert.Equal("m", hit["el"]);
        }

        [Fact]
        public void MappedApplicationEvent_PostsItsHit_OnlyWhileStatisticsInstalled()
        {
            // These settings are not passed to the collector. Even so, the test expects the hit to
            // carry this UserID, short name and version, and expects sending to stop once
            // IsStatisticsInstalled is false.
            var settings = new ApplicationSettings(ApplicationSettings.ApplicationType.Release)
            {
                UserID = Guid.NewGuid(), Version = "1.2", CurrentApplicationShortName = "FVD", IsStatisticsInstalled = true
            };
            var mappings = new FvdAnalyticsMappings();
            // The provider takes the plain and parametrized maps from FvdAnalyticsMappings and
            // builds the collector that sends the mapped event.
            var collector = new VideoDurationConstraintAnalyticsCollectorProvider(mappings.GetGoogleAnalyticsMapping(),
                mappings.GetGoogleAnalyticsParametrizedMapping()).GetInstance();

            collector.Send(ApplicationEvents.ShowRemoveBrandingBannerPositive);
            settings.IsStatisticsInstalled = false;
            collector.Send(ApplicationEvents.ShowRemoveBrandingBannerPositive);

            // Only the first send, made while statistics were on, produced a hit.
            var hit = Assert.Single(_handler.Hits);
            Assert.Equal(settings.UserID.ToString(), hit["cid"]);
            Assert.Equal(("UA-XXXXXXXX-XX", "Paid Pack", "show_banner"), (hit["tid"], hit["ec"], hit["ea"]));
            // The application name, the version and the session-control value start are sent along
            // with the event.
            Assert.Equal(("FVD", "1.2", "start"), (hit["an"], hit["av"], hit["sc"]));
        }

        [Fact]
        public void SuperSaleFunnel_EachEventReachesSuperSalePackAnalyticsSender()
        {
            // Statistics are on, so the pipeline's collector sends.
            var settings = new ApplicationSettings(ApplicationSettings.ApplicationType.Release) { UserID = Guid.NewGuid(), IsStatisticsInstalled = true };
            // Wired as VideoDownloaderApp.CreateSuperSalePackStateMachine wires it.
            var machine = new FvdSuperSalePackStateMachine();
            var sender = new SuperSalePackAnalyticsSender(SalesPipelineCollectors.GetForPremiumPackSalesPipeline(settings));
            machine.SuperSaleBannerOnMainWindowShown += (o, args) => sender.SendBannerOnMainWindowShown();
            machine.PurchaseFormShownOnMainPageBanner += (o, args) => sender.SendShowPurchaseForm();
            machine.PayPalClickedOnSuperSaleWindow += (o, args) => sender.SendPurchaseChoise("paypal");
            machine.CardClickedOnSuperSaleWindow += (o, args) => sender.SendPurchaseChoise("card");

            // Seven triggers are fired in this order, and the test expects four hits, one for each
            // event wired above; the other triggers add no hit.
            foreach (var trigger in new[]
            {
                SuperSalePackStateMachineTrigger.SuperSaleBannerOnMainWindowShown, SuperSalePackStateMachineTrigger.Install,
                SuperSalePackStateMachineTrigger.UserClickedBannerOnMainPage, SuperSalePackStateMachineTrigger.PremiumPackPurchaseFormShown,
                SuperSalePackStateMachineTrigger.DisplayClicked, SuperSalePackStateMachineTrigger.UserClickedPayPalOneYearButtonOnTwoPricesWindow,
                SuperSalePackStateMachineTrigger.UserClickedCardOneYearButtonOnTwoPricesWindow
            })
            {
                machine.Fire(trigger);
            }

            // A hit without a label gives an empty string after the space, as in "show_banner ".
            Assert.Equal(new[] { "show_banner ", "show_purchase_form ", "pay_selected paypal", "pay_selected card" },
                _handler.Hits.Select(hit => hit["ea"] + " " + (hit.ContainsKey("el") ? hit["el"] : "")));
            Assert.All(_handler.Hits, hit => Assert.Equal(("UA-00000000-48", settings.UserID.ToString(), "Super Sale"), (hit["tid"], hit["cid"], hit["ec"])));
        }

        [Fact]
        public void SalesPipeline_WhileStatisticsNotInstalled_SendsNothing()
        {
            var settings = new ApplicationSettings(ApplicationSettings.ApplicationType.Release) { IsStatisticsInstalled = false };

            new SuperSalePackAnalyticsSender(SalesPipelineCollectors.GetForPremiumPackSalesPipeline(settings)).SendShowPurchaseForm();

            Assert.Empty(_handler.Hits);
        }
    }
}
