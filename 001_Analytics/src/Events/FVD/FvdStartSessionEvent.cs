using System.Collections.Generic;

namespace Analytics.Events.FVD
{
    /// <summary>
    /// Sent at start while experiments run, with the group of every split test the user is in.
    /// </summary>
    public class FvdStartSessionEvent : IEvent
    {
        public FvdStartSessionEvent(IDictionary<string, string> experimentGroups)
        {
            ExperimentGroups = experimentGroups;
        }

        /// <summary>
        /// Split-test identifier to group name.
        /// </summary>
        public IDictionary<string, string> ExperimentGroups { get; }
    }
}
