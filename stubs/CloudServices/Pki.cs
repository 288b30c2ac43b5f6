// Stand-in for the vendor's cloud and its site controllers: the certificates they make for each other (an
// organization's CA, the site controller's signing requests, the certificates the cloud signs for them, the site
// controller's TLS certificate), made with BouncyCastle. See the README.
using System;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Telvonex.Stubs.CloudServices
{
    public static class Pki
    {
        private static readonly SecureRandom Random = new SecureRandom();

        public static AsymmetricCipherKeyPair NewKey()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(Random, 2048));
            return generator.GenerateKeyPair();
        }

        /// <summary>A certificate for the subject, signed by the issuer's key (itself when issuer is null).</summary>
        public static X509Certificate Certificate(string subject, AsymmetricKeyParameter publicKey, X509Certificate issuer, AsymmetricKeyParameter issuerKey, bool isCa)
        {
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(new BigInteger(64, Random).Add(BigInteger.One));
            generator.SetSubjectDN(new X509Name("CN=" + subject));
            generator.SetIssuerDN(issuer?.SubjectDN ?? new X509Name("CN=" + subject));
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(2));
            generator.SetPublicKey(publicKey);
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(isCa));
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", issuerKey, Random));
        }

        public static string SigningRequest(string subject, AsymmetricCipherKeyPair key)
        {
            return ToPem(new Pkcs10CertificationRequest("SHA256WITHRSA", new X509Name("CN=" + subject), key.Public, null, key.Private));
        }

        /// <summary>Signs the request with the CA's key; a request whose own signature doesn't verify is refused.</summary>
        public static string Sign(string requestPem, X509Certificate ca, AsymmetricKeyParameter caKey)
        {
            var request = (Pkcs10CertificationRequest)new PemReader(new StringReader(requestPem)).ReadObject();
            if (request == null || !request.Verify())
            {
                throw new InvalidDataException("Not a valid certificate signing request");
            }
            var info = request.GetCertificationRequestInfo();
            return ToPem(Certificate(info.Subject.GetValueList(X509Name.CN)[0], request.GetPublicKey(), ca, caKey, false));
        }

        public static X509Certificate ReadCertificate(string pem)
        {
            return (X509Certificate)new PemReader(new StringReader(pem ?? string.Empty)).ReadObject();
        }

        public static string ToPem(object value)
        {
            using (var text = new StringWriter())
            {
                var writer = new PemWriter(text);
                writer.WriteObject(value);
                writer.Writer.Flush();
                return text.ToString();
            }
        }

        /// <summary>The certificate with its private key, for a TLS server.</summary>
        public static System.Security.Cryptography.X509Certificates.X509Certificate2 ForTls(X509Certificate certificate, AsymmetricKeyParameter key)
        {
            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("tls", new AsymmetricKeyEntry(key), new[] { new X509CertificateEntry(certificate) });
            using (var pfx = new MemoryStream())
            {
                var password = Guid.NewGuid().ToString("N");
                store.Save(pfx, password.ToCharArray(), Random);
                return new System.Security.Cryptography.X509Certificates.X509Certificate2(pfx.ToArray(), password, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
            }
        }
    }
}
