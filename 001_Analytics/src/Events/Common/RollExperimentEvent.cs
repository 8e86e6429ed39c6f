namespace Analytics.Events.Common
{
    /// <summary>
    /// Sent once per user, when a split test first puts them in a group.
    /// </summary>
    public class RollExperimentEvent : IEvent
    {
        public RollExperimentEvent(string experimentId, string groupName)
        {
            ExperimentId = experimentId;
            GroupName = groupName;
        }

        public string ExperimentId { get; }

        public string GroupName { get; }
    }
}
