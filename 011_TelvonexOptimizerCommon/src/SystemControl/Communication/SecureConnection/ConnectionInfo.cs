using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection
{
    /// <summary>
    /// What a granted client needs to reach the secured service: its address (no trailing slash),
    /// the access token, the public key of the service's certificate to pin, and when the token
    /// expires.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ConnectionInfo
    {
        public ConnectionInfo(string address, string accessToken, string publicCertificateKey, DateTime expireTimeUtc)
        {
            Address = address;
            AccessToken = accessToken;
            PublicCertificateKey = publicCertificateKey;
            ExpireTimeUtc = expireTimeUtc;
        }

        [DataMember]
        public string Address { get; }

        [DataMember]
        public string AccessToken { get; }

        [DataMember]
        public string PublicCertificateKey { get; }

        [DataMember]
        public DateTime ExpireTimeUtc { get; }
    }
}
