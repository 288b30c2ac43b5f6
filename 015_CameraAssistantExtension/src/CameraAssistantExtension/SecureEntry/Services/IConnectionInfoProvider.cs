/*
 * Supplies connection information asynchronously, and a flag can request a new token. It raises
 * ConnectionInfoExpired, and since it is IDisposable its owner must dispose it.
 */
using Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraAssistantExtension.SecureEntry.Services
{
    internal interface IConnectionInfoProvider: IDisposable
    {
        event EventHandler ConnectionInfoExpired;

        /// <summary>
        /// Renew Connection Info to Access control server
        /// </summary>
        Task<ConnectionInfo> GetConnectionInfoAsync(CancellationToken ct = default, bool requestNewToken = false);
    }
}
