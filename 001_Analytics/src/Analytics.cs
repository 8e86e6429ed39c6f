/*
 * Passes each event to every sender unless the user has opted out. It throws when no sender
 * handled the event, which also happens when the sender list is empty.
 */
using System;
using System.Collections.Generic;

namespace Analytics
{
    public class Analytics : IAnalytics
    {
        private readonly bool _userHasBlockedSending;
        private readonly IEnumerable<IAnalyticsSender> _senders;

        public Analytics(
            bool userHasBlockedSending,
            IEnumerable<IAnalyticsSender> senders)
        {
            _senders = senders;
            _userHasBlockedSending = userHasBlockedSending;
        }

        public void HandleEvent(IEvent @event)
        {
            if (_userHasBlockedSending)
            {
                return;
            }

            var successfullyProcessedAtLeastOneTime = false;

            foreach (var sender in _senders)
            {
                // Uses |= rather than || so that every sender still gets the event after one has
                // accepted it.
                successfullyProcessedAtLeastOneTime |= sender.Send(@event);
            }

            // A blocked user returns before this check and so never reaches the throw.
            if (!successfullyProcessedAtLeastOneTime)
            {
                throw new ArgumentException("Event was not added to one of mappings! Please, consider adding event to mappings.");
            }
        }
    }
}
