/*
 * Error raised by the secure-entry API services for known transport, HTTP and server failures. It
 * derives from AggregateException, so handlers that catch AggregateException also catch it.
 */
using System;
using System.Runtime.Serialization;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    [Serializable]
    internal class SecureEntryDeviceManagementException : AggregateException
    {
        public SecureEntryDeviceManagementException()
        {
        }

        public SecureEntryDeviceManagementException(string message) : base(message)
        {
        }

        public SecureEntryDeviceManagementException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected SecureEntryDeviceManagementException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
