/*
 * Immutable JSON shape for an auth-token response: server port, certificate, token password and
 * expiry, each mapped to a camelCase JSON name through JsonProperty.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    [Localizable(false)]
    internal class CreateAcApiAuthTokenResponseData
    {
        /// <summary>
        /// The get-only properties can only be set here, so Newtonsoft fills them through this
        /// constructor by matching parameter names to the JSON names.
        /// </summary>
        public CreateAcApiAuthTokenResponseData(int serverPort, string serverCertificate, string authTokenPassword, DateTime validUntil)
        {
            ServerPort = serverPort;
            ServerCertificate = serverCertificate;
            AuthTokenPassword = authTokenPassword;
            ValidUntil = validUntil;
        }

        [JsonProperty("serverPort")]
        public int ServerPort { get; }

        [JsonProperty("serverCertificate")]
        public string ServerCertificate { get; }

        [JsonProperty("authTokenPassword")]
        public string AuthTokenPassword { get; }

        [JsonProperty("validUntil")]
        public DateTime ValidUntil { get; }

    }
}
