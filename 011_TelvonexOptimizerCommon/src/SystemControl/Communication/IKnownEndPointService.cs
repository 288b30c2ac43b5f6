/*
 * Resolves a KnownEndpoint value to the platform FQID of the item serving it.
 */
using System.Threading;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    internal interface IKnownEndPointService
    {
        FQID FindFqidForKnownEndPoint(
            KnownEndpoint knownEndpoint,
            CancellationToken ct = default);
    }
}
