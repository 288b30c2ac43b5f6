using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Telvonex.WebBrowser
{
    /// <summary>
    /// A custom exception when Cef failes to initalize the first time.
    /// </summary>
    [Serializable]
    public class CefRelaunchException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CefRelaunchException" /> class.
        /// </summary>
        public CefRelaunchException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CefRelaunchException" /> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public CefRelaunchException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CefRelaunchException" /> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        public CefRelaunchException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CefRelaunchException" /> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="info" /> parameter is null.</exception>
        /// <exception cref="T:System.Runtime.Serialization.SerializationException">The class name is null or <see cref="P:System.Exception.HResult" /> is zero (0).</exception>
        protected CefRelaunchException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
