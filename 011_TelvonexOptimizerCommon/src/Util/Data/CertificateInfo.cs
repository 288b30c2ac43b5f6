using System.Net.Security;
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Util.Data
{
    /// <summary>
    /// What a server's TLS certificate showed in the handshake: its subject, public key (the text
    /// a key is pinned with), SHA-256 fingerprint and the validation errors. An empty instance
    /// stands for "no certificate seen". It travels as JSON in driver command replies.
    /// </summary>
    public class CertificateInfo
    {
        public CertificateInfo()
        {
        }

        public CertificateInfo(string subject, string publicKeyString, string sha256Fingerprint, SslPolicyErrors policyErrors)
        {
            Subject = subject;
            PublicKeyString = publicKeyString;
            Sha256Fingerprint = sha256Fingerprint;
            PolicyErrors = policyErrors;
        }

        [JsonProperty]
        public string Subject { get; private set; }

        [JsonProperty]
        public string PublicKeyString { get; private set; }

        [JsonProperty]
        public string Sha256Fingerprint { get; private set; }

        [JsonProperty]
        public SslPolicyErrors PolicyErrors { get; private set; }
    }
}
