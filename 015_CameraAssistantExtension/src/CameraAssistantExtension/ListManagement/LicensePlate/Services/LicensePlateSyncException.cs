/*
 * An exception carrying a license plate device error type alongside its message, so callers can
 * branch on the type.
 */
using System;

namespace CameraAssistantExtension.ListManagement.LicensePlate.Services
{
    [Serializable]
    internal class LicensePlateSyncException : Exception
    {
        public LicensePlateSyncException(string message, LicensePlateDeviceErrorType errorType) : base(message)
        {
            ErrorType = errorType;
        }

        public LicensePlateDeviceErrorType ErrorType { get; }
    }
}
