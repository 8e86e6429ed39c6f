namespace Analytics
{
    /// <summary>
    /// Base for events that report the split-test group the user is in, so Google Analytics can
    /// compare the groups.
    /// </summary>
    public abstract class ExperimentGroupEvent : IEvent
    {
        protected ExperimentGroupEvent(IExperimentGroup group)
        {
            Group = group;
        }

        /// <summary>
        /// Its GroupName is sent with the event.
        /// </summary>
        public IExperimentGroup Group { get; }
    }
}
