// Stand-in for the access-control service: loads its TLS certificate and RSA key from PEM files (the settings
// --cert and --key) into a certificate with private key. See the README.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace Telvonex.Stubs.AccessControlService
{
    public static class Certificates
    {
        public static X509Certificate2 Load(string certificatePemFile, string keyPemFile)
        {
            var certificate = (Org.BouncyCastle.X509.X509Certificate)new PemReader(new StringReader(File.ReadAllText(certificatePemFile))).ReadObject();
            var keyObject = new PemReader(new StringReader(File.ReadAllText(keyPemFile))).ReadObject();
            var privateKey = keyObject is AsymmetricCipherKeyPair pair ? pair.Private : (AsymmetricKeyParameter)keyObject;

            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("service", new AsymmetricKeyEntry(privateKey), new[] { new X509CertificateEntry(certificate) });
            using (var pfx = new MemoryStream())
            {
                var password = Guid.NewGuid().ToString("N");
                store.Save(pfx, password.ToCharArray(), new SecureRandom());
                return new X509Certificate2(pfx.ToArray(), password, X509KeyStorageFlags.Exportable);
            }
        }

        /// <summary>The certificate as PEM text, as the service hands it to clients.</summary>
        public static string ToPem(X509Certificate2 certificate)
        {
            return "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(certificate.RawData, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n";
        }
    }
}
