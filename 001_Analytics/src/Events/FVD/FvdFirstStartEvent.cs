namespace Analytics.Events.FVD
{
    /// <summary>
    /// Sent once per user, when the YouTube parsing library split test first puts them in a group.
    /// </summary>
    public class FvdFirstStartEvent : ExperimentGroupEvent
    {
        public FvdFirstStartEvent(IExperimentGroup group) : base(group) { }
    }
}
