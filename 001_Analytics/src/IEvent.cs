namespace Analytics
{
    /// <summary>
    /// Something that happened in the program and may be reported by the senders.
    /// </summary>
    public interface IEvent
    {
    }
}
