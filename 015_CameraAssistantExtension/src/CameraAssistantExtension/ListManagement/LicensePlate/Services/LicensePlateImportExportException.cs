/*
 * An exception type that only carries a message text, which it passes to the base Exception.
 */
using System;

namespace CameraAssistantExtension.ListManagement.LicensePlate.Services
{
    [Serializable]
    internal class LicensePlateImportExportException : Exception
    {
        public LicensePlateImportExportException(string message) : base(message)
        {

        }
    }
}
