using System;

namespace Telvonex.MipSdkExtensions.Definitions
{
    /// <summary>
    /// The user session the helper logs on with: the management server, the user and the user's
    /// token, encrypted with StringEncryptor while it crosses the process boundary.
    /// </summary>
    [Serializable]
    public class LoginInfo
    {
        public LoginInfo(Uri serverUri, string userSid, string userName, string encryptedToken, DateTime expireTimeUtc, bool secureOnly)
        {
            ServerUri = serverUri;
            UserSid = userSid;
            UserName = userName;
            EncryptedToken = encryptedToken;
            ExpireTimeUtc = expireTimeUtc;
            SecureOnly = secureOnly;
        }

        public Uri ServerUri { get; }

        public string UserSid { get; }

        public string UserName { get; }

        public string EncryptedToken { get; }

        public DateTime ExpireTimeUtc { get; }

        public bool SecureOnly { get; }
    }
}
