namespace Analytics.Events.FVC
{
    /// <summary>
    /// Sent as a "convert_with" record to the Dravoto backend.
    /// </summary>
    public class ConvertWithFileEvent : IEvent
    {
        public ConvertWithFileEvent(object mediaDescription)
        {
            MediaDescription = mediaDescription;
        }

        /// <summary>
        /// Returns a description that allows Dravoto Analytics to make a signature of file.
        /// </summary>
        public object MediaDescription { get; }
    }
}
