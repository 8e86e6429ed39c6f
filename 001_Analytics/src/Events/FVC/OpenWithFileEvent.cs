namespace Analytics.Events.FVC
{
    /// <summary>
    /// Sent as an "open_with" record to the Dravoto backend.
    /// </summary>
    public class OpenWithFileEvent : IEvent
    {
        public OpenWithFileEvent(object mediaDescription)
        {
            MediaDescription = mediaDescription;
        }

        /// <summary>
        /// Returns an object that allows Dravoto Analytics to make a signature of file.
        /// </summary>
        public object MediaDescription { get; }
    }
}
