namespace Analytics.Events.FVD
{
    /// <summary>
    /// Sent once per user, when the advanced cross-sale split test first puts them in a group.
    /// </summary>
    public class FvdFirstOpenEvent : ExperimentGroupEvent
    {
        public FvdFirstOpenEvent(IExperimentGroup group) : base(group) { }
    }
}
