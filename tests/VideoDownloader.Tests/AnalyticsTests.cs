/*
 * Checks how Analytics routes an event. The event goes to each registered sender, and no sender is
 * called when the opt-out flag is set. An event that no sender accepts raises ArgumentException.
 * The Sender fake records what it receives and answers with a fixed flag.
 */
using System;
using System.Collections.Generic;
using Analytics;
using Xunit;

namespace VideoDownloader.Tests
{
    public class AnalyticsTests
    {
        private class Event : IEvent { }

        /// <summary>
        /// Records every event it gets and returns the constructor's flag as its answer to whether
        /// it maps the event.
        /// </summary>
        private class Sender : IAnalyticsSender
        {
            private readonly bool _maps;
            public readonly List<IEvent> Received = new List<IEvent>();

            public Sender(bool maps) { _maps = maps; }

            public bool Send(IEvent @event)
            {
                Received.Add(@event);
                return _maps;
            }
        }

        [Fact]
        public void HandleEvent_AsksEverySender()
        {
            var first = new Sender(true);
            var second = new Sender(false);
            var analytics = new global::Analytics.Analytics(false, new[] { first, second });

            var @event = new Event();
            analytics.HandleEvent(@event);

            // The first sender already accepted the event, yet the second is still asked.
            Assert.Same(@event, Assert.Single(first.Received));
            Assert.Same(@event, Assert.Single(second.Received));
        }

        [Fact]
        public void HandleEvent_WithOptOut_SendsNothing()
        {
            var sender = new Sender(false);
            new global::Analytics.Analytics(true, new[] { sender }).HandleEvent(new Event());

            Assert.Empty(sender.Received);
        }

        [Fact]
        public void HandleEvent_EventNoSenderMaps_Throws()
        {
            var analytics = new global::Analytics.Analytics(false, new[] { new Sender(false) });

            Assert.Throws<ArgumentException>(() => analytics.HandleEvent(new Event()));
        }
    }
}
