/*
 * Pairs an error type with a description and displays itself as the description text.
 */
using VideoDownloader.Enums;

namespace VideoDownloader.Models
{
    public class TaskError
    {
        public TaskErrorDescription Description { get; private set; }

        public TaskErrorType ErrorType { get; private set; }

        public TaskError(TaskErrorType type, TaskErrorDescription description)
        {
            ErrorType = type;
            Description = description;
        }

        /// <summary>
        /// The display text comes only from the description through GetDescription; the error type
        /// isn't part of it.
        /// </summary>
        public override string ToString()
        {
            return Description.GetDescription();
        }
    }
}
