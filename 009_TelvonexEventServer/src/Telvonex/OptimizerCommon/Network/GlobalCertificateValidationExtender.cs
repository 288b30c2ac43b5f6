using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    /// Extends the process-wide server certificate validation with one pinned certificate: a server
    /// that presents exactly this certificate is trusted, whatever its chain. Connections to other
    /// addresses are validated as before (the earlier callback, else the default policy). Dispose
    /// restores the earlier callback.
    /// </summary>
    [Localizable(false)]
    internal class GlobalCertificateValidationExtender : IDisposable
    {
        private readonly Uri address;
        private readonly X509Certificate2 trustedCertificate;
        private readonly RemoteCertificateValidationCallback previousCallback;
        private bool disposedValue;

        public GlobalCertificateValidationExtender(Uri address, X509Certificate2 trustedCertificate)
        {
            this.address = address;
            this.trustedCertificate = trustedCertificate;
            previousCallback = ServicePointManager.ServerCertificateValidationCallback;
            ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
        }

        public void Dispose()
        {
            if (!disposedValue)
            {
                disposedValue = true;
                ServicePointManager.ServerCertificateValidationCallback = previousCallback;
            }
        }

        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Where the sender tells the address (a web request), only this address is pinned.
            var requestUri = (sender as WebRequest)?.RequestUri;
            var isPinnedAddress = requestUri == null
                || (string.Equals(requestUri.Host, address.Host, StringComparison.OrdinalIgnoreCase) && requestUri.Port == address.Port);

            if (isPinnedAddress && certificate != null && trustedCertificate.RawData.SequenceEqual(certificate.GetRawCertData()))
            {
                return true;
            }

            return previousCallback != null
                ? previousCallback(sender, certificate, chain, sslPolicyErrors)
                : sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
