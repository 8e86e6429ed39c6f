namespace Analytics.Events.Common
{
    /// <summary>
    /// Sent when a split test has ended and its group is given to the user without a roll.
    /// </summary>
    public class ForcedExperimentEvent : IEvent
    {
        public ForcedExperimentEvent(string experimentId, string groupName)
        {
            ExperimentId = experimentId;
            GroupName = groupName;
        }

        public string ExperimentId { get; }

        public string GroupName { get; }
    }
}
