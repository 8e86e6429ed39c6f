using System;

namespace VideoDownloader.Model.Exceptions
{
    /// <summary>
    /// A factory made something of another type than its caller needs.
    /// </summary>
    public class FactoryException : Exception
    {
        public FactoryException(string message)
            : base(message)
        {
        }
    }
}
