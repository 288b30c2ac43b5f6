/*
 * Carries a user's authorization request to event handlers, who decide it by calling GrantAccess
 * or DenyAccess; the decision stays on the instance.
 */
using System;

using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection {

    public class AuthorizationRequestEventArgs : EventArgs {

        public AuthorizationRequestEventArgs(FQID source, string userSid, string userName) {
            Source = source;
            UserSid = userSid;
            UserName = userName;
        }

        public FQID Source { get; }
        public string UserSid { get; }
        public string UserName { get; }

        /// <summary>
        /// Defaults to false, so a request that no handler answers counts as denied.
        /// </summary>
        public bool IsAccessGranted { get; private set; }
        public ConnectionInfo ConnectionInfo { get; private set; }

        public void GrantAccess(ConnectionInfo connectionInfo) {
            IsAccessGranted = true;
            ConnectionInfo = connectionInfo;
        }

        public void DenyAccess() {
            // Clearing ConnectionInfo drops details from an earlier grant, so the last call wins.
            ConnectionInfo = null;
            IsAccessGranted = false;
        }
    }
}
