namespace Analytics
{
    /// <summary>
    /// Returns true when the event is one that this sender maps and reports.
    /// </summary>
    public interface IAnalyticsSender
    {
        bool Send(IEvent @event);
    }
}
