namespace Analytics.Events.FVD
{
    /// <summary>
    /// Sent at every start of the program, with the program's version.
    /// </summary>
    public class ApplicationOpenedEvent : IEvent
    {
        public ApplicationOpenedEvent(string version)
        {
            Version = version;
        }

        public string Version { get; }
    }
}
