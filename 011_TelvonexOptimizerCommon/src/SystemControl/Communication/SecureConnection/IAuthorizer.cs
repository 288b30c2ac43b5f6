/*
 * Sends one authorization request asynchronously and returns its response; the token can cancel
 * the wait.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection
{
    public interface IAuthorizer
    {
        Task<AuthorizationResponse> RequestAsync(
            AuthorizationRequest request,
            CancellationToken ct = default);
    }
}
