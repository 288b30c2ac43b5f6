using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection
{
    /// <summary>
    /// A client's request for a connection: who asks (the VMS user and the token of its logon)
    /// and until when the connection is wanted.
    /// </summary>
    [Serializable]
    public class AuthorizationRequest
    {
        public AuthorizationRequest(FQID source, string userSid, string userName, string authenticatedToken, DateTime expireTimeUtc, bool secureOnly)
        {
            Source = source;
            UserSid = userSid;
            UserName = userName;
            AuthenticatedToken = authenticatedToken;
            ExpireTimeUtc = expireTimeUtc;
            SecureOnly = secureOnly;
        }

        /// <summary>
        /// The client's end point; the server sets it from the message's sender.
        /// </summary>
        public FQID Source { get; set; }
        public string UserSid { get; }
        public string UserName { get; }
        public string AuthenticatedToken { get; }
        public DateTime ExpireTimeUtc { get; }
        public bool SecureOnly { get; }
    }
}
