namespace Analytics.Events.KingLevel
{
    /// <summary>
    /// The application that the exit-offer (King Level) events are reported for.
    /// </summary>
    public enum App
    {
        Facebook
    }
}
