using System;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection
{
    /// <summary>
    /// The server's answer to an AuthorizationRequest; ConnectionInfo is null when access is denied.
    /// </summary>
    [Serializable]
    public class AuthorizationResponse
    {
        public AuthorizationResponse(bool isAccessGranted, ConnectionInfo connectionInfo)
        {
            IsAccessGranted = isAccessGranted;
            ConnectionInfo = connectionInfo;
        }

        public bool IsAccessGranted { get; }
        public ConnectionInfo ConnectionInfo { get; }
    }
}
