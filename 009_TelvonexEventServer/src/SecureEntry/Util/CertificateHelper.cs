/*
 * Turns PEM text into .NET certificate objects with BouncyCastle's PemReader. CreateFromPem parses
 * a certificate. CreateWithPrivateKeyFromPem then attaches an RSA private key, read from a second
 * PEM string, to that already loaded certificate.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace Telvonex.EventServer.SecureEntry.Util
{
    internal class CertificateHelper
    {
        public static X509Certificate2 CreateFromPem(string pemText)
        {
            // strange contortion necessary since .NET's X509Certificate2 only allows loading of PEM certificates as file paths
            using (var sr = new System.IO.StringReader(pemText))
            {
                var pemReader = new PemReader(sr);
                // Only the first PEM object is read, and the cast throws if that object is not a
                // certificate. Its DER encoding is then loaded into X509Certificate2.
                var bcCert = (Org.BouncyCastle.X509.X509Certificate)pemReader.ReadObject();

                return new X509Certificate2(bcCert.GetEncoded());
            }
        }

        public static X509Certificate2 CreateWithPrivateKeyFromPem(X509Certificate2 certificate, string pemText) 
        {
            // strange contortion necessary since .NET's X509Certificate2 only allows loading of PEM certificates as file paths
            var privateKey = LoadRsaPrivateKeyFromPem(pemText);
            // CopyWithPrivateKey returns a new certificate paired with the key and leaves the
            // certificate passed in without one.
            return certificate.CopyWithPrivateKey(privateKey);
        }

        private static RSA LoadRsaPrivateKeyFromPem(string privateKeyPem) 
        {
            using (var sr = new System.IO.StringReader(privateKeyPem))
            {
                // Convert PEM to DER using BouncyCastle
                var pemReader = new PemReader(sr);
                // The PEM must read as a key pair whose private part is an RSA CRT key; any other
                // object makes one of the casts throw.
                var keyPair = (Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair)pemReader.ReadObject();
                var rsaParams = DotNetUtilities.ToRSAParameters((Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters)keyPair.Private);
                var cspParameters = new CspParameters()
                {
                    KeyContainerName = System.Guid.NewGuid().ToString(),
                    KeyNumber = (int)KeyNumber.Exchange
                };
                var csp = new RSACryptoServiceProvider(cspParameters);
                csp.ImportParameters(rsaParams);

                return csp;
            }
        }
    }
}
