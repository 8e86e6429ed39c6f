namespace Analytics.Events.FVD
{
    /// <summary>
    /// Sent at every start of the program, naming the edition that runs, such as "FVD".
    /// </summary>
    public class FvdApplicationLaunchEvent : IEvent
    {
        public FvdApplicationLaunchEvent(string applicationShortName, string version)
        {
            ApplicationShortName = applicationShortName;
            Version = version;
        }

        public string ApplicationShortName { get; }

        public string Version { get; }
    }
}
