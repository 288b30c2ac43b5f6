using System;

namespace Telvonex.ApplicationTracking
{
    /// <summary>
    /// Wraps an exception that was already tracked, so callers can tell it apart and read the
    /// original from InnerException.
    /// </summary>
    public class TrackingException : Exception
    {
        public TrackingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
