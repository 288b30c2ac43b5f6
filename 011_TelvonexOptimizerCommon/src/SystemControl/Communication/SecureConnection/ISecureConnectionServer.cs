/*
 * Defines a disposable server contract that raises an event for authorization requests.
 */
using System;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection
{
    public interface ISecureConnectionServer : IDisposable
    {
        event EventHandler<AuthorizationRequestEventArgs> AuthorizationRequest;

    }
}
