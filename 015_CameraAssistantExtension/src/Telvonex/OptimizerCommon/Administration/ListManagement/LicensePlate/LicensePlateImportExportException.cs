/*
 * Exception type that carries only a message and no inner exception.
 */
namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    using System;

    [Serializable]
    internal class LicensePlateImportExportException : Exception
    {
        public LicensePlateImportExportException(string message) : base(message) { }
    }
}
