/*
 * Tests how the FVD sender turns program events into analytics hits, caught by CatchingHandler.
 * One test raises the startup events in order and compares the exact hit texts, with and without
 * opt-out. The other creates one instance of every concrete event type in the chosen namespaces
 * and expects each to be accepted and posted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Analytics;
using Analytics.Events.FVC;
using Analytics.Events.FVD;
using Analytics.Google;
using Xunit;

namespace VideoDownloader.Tests
{
    public class FvdAnalyticsSenderTests
    {
        /// <summary>
        /// Every experiment-group argument gets the group name Enabled, which shows up after the
        /// underscore in the category checked at the end.
        /// </summary>
        private class Group : IExperimentGroup
        {
            public string GroupName => "Enabled";
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StartupAnalytics_BecomeGoogleAnalyticsHits_NoneWithOptOut(bool userHasBlockedSending)
        {
            var handler = new CatchingHandler();
            var sender = new FvdGoogleAnalyticsSender(new HttpClient(handler), "client-1");
            var analytics = new global::Analytics.Analytics(userHasBlockedSending, new IAnalyticsSender[] { sender });

            // What VideoDownloaderApp.SendStartupAnalytics raises, in its order.
            analytics.HandleEvent(new ApplicationOpenedEvent("9.1.0"));
            analytics.HandleEvent(new FvdApplicationLaunchEvent("FVD", "9.1.0"));
            analytics.HandleEvent(new FreeFvdForWebDownloaderApplicationLaunchEvent());
            analytics.HandleEvent(new FvdStartSessionEvent(new Dictionary<string, string>
            {
                ["AdvancedCrossSale"] = "B", ["YouTubeParsingLibraryUsage"] = "Enabled",
            }));
            // Forms is read only after this call, with no polling, so the posted hits are expected
            // to be in it by then.
            sender.HandleApplicationShutdown();

            // CatchingHandler stores the address, then '?', then the decoded body, so each
            // expected hit is the collect address followed by its fields.
            string Hit(string trackingId, string eventFields) =>
                $"http://www.google-analytics.com/collect?v=1&t=event&tid={trackingId}&cid=client-1&{eventFields}";
            // The session event's label lists its entries as key:value pairs joined by commas, in
            // insertion order. The launch label is the name, a space, then the version.
            Assert.Equal(userHasBlockedSending ? new string[0] : new[]
            {
                Hit("UA-00000000-2", "ec=Application&ea=open&el=9.1.0"),
                Hit("UA-00000000-2", "ec=Application&ea=launch&el=FVD 9.1.0"),
                Hit("UA-00000000-2", "ec=Application&ea=launch_free_fvd_for_web_downloader"),
                Hit("UA-00000000-55", "ec=Experiments&ea=start_session&el=AdvancedCrossSale:B,YouTubeParsingLibraryUsage:Enabled"),
            }, handler.Forms);
        }

        [Fact]
        public void EveryEventTheProgramCreates_IsMapped()
        {
            var handler = new CatchingHandler();
            var sender = new FvdGoogleAnalyticsSender(new HttpClient(handler), "c");
            Type[] all;
            // WPF types can't load under Mono; the rest of the assembly still can.
            try { all = typeof(FvdGoogleAnalyticsSender).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { all = e.Types; }
            // The null check covers e.Types, which holds null for types that failed to load. One
            // event type outside these namespaces is added by hand.
            var types = all
                .Where(t => new[] { "Analytics.Events.FVD", "Analytics.Events.Common", "Analytics.Events.FVC.SplitTests" }
                                .Any(n => t?.Namespace?.StartsWith(n) == true)
                            && !t.IsAbstract && typeof(IEvent).IsAssignableFrom(t))
                .Concat(new[] { typeof(YoutubeParsingFailedEvent) }).ToList();

            foreach (var type in types)
            {
                // Each type must have exactly one constructor. Its parameters get dummy values:
                // the Group, "x" for strings, defaults for value types, and an empty dictionary
                // for anything else.
                var arguments = type.GetConstructors().Single().GetParameters().Select(p =>
                    p.ParameterType == typeof(IExperimentGroup) ? new Group()
                    : p.ParameterType == typeof(string) ? "x"
                    : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType)
                    : (object)new Dictionary<string, string>());
                // Send returns whether the type is mapped, and the type name is the failure
                // message.
                Assert.True(sender.Send((IEvent)Activator.CreateInstance(type, arguments.ToArray())), type.Name);
            }
            sender.HandleApplicationShutdown();

            // Fixing the count makes an added or removed event type fail here until it is checked.
            Assert.Equal(30, types.Count);
            Assert.Equal(types.Count, handler.Forms.Count);
            Assert.Contains("ec=YouTubeParsingLibraryUsage_Enabled&ea=parser_fail&el=x", string.Join("\n", handler.Forms));
        }
    }
}
