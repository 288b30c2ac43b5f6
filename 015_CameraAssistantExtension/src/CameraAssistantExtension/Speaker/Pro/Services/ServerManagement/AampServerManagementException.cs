using System;

namespace CameraAssistantExtension.Speaker.Pro.Services.ServerManagement
{
    /// <summary>
    /// A failure to add, update or connect an Audio Manager Pro server; the error type picks the
    /// message shown in the server form.
    /// </summary>
    internal class AampServerManagementException : Exception
    {
        public AampServerManagementException(string message, AampServerManagementErrorType errorType = AampServerManagementErrorType.Unknown)
            : base(message)
        {
            ErrorType = errorType;
        }

        public AampServerManagementErrorType ErrorType { get; }
    }
}
