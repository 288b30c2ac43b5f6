/*
 * Authorizes a connection to an endpoint given directly as an FQID or as a KnownEndpoint value,
 * and returns a ConnectionInfo.
 */
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection
{
    public interface ISecureConnectionClient
    {
        Task<ConnectionInfo> AuthorizeAsync(
            FQID endPoint,
            CancellationToken ct = default);
        Task<ConnectionInfo> AuthorizeAsync(
            KnownEndpoint knownEndpoint,
            CancellationToken ct = default);
    }
}
