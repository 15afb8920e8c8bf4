using System;

namespace Autodesk.DataExchange.Exceptions
{
    /// <summary>
    /// Raised when the data-exchange service refuses or fails a call.
    /// </summary>
    public class DataSyncException : Exception
    {
        public DataSyncException(string message) : base(message)
        {
        }

        public DataSyncException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
