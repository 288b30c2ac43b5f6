using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Telvonex.Stubs.AccessControlService;

namespace Telvonex.Tests.EventServer
{
    /// <summary>
    /// The access-control service stand-in for a test: certificates made with openssl, the service on
    /// free ports, and the event server's Secure Entry folder (its certificates and the service's
    /// definition files). The settings point the plug-in at it.
    /// </summary>
    internal sealed class SecureEntryService : IDisposable
    {
        private static readonly object CertificatesLock = new object();
        private static string certificatesFolder;

        public SecureEntryService()
        {
            Folder = Path.Combine(Path.GetTempPath(), "telvonex-secureentry-" + Guid.NewGuid().ToString("N"));
            var data = Path.Combine(Folder, "SecureEntry");
            Directory.CreateDirectory(data);
            var certificates = MakeCertificates();
            File.Copy(Path.Combine(certificates, "service.pem"), Path.Combine(data, "se.mxp.cert.der.pem"));
            File.Copy(Path.Combine(certificates, "client.pem"), Path.Combine(data, "optimizer.mxp.cert.der.pem"));
            File.Copy(Path.Combine(certificates, "client.key"), Path.Combine(data, "optimizer.mxp.key.rsa.pkcs1.pem"));
            ServiceCertificateFile = Path.Combine(certificates, "service.pem");

            State = AccessControlState.Load(AccessControlState.DefaultDataFile);
            State.WriteDefinitions(data);
            var certificate = Certificates.Load(ServiceCertificateFile, Path.Combine(certificates, "service.key"));
            Rest = new RestServer(State, certificate, 0);
            Rest.Start();
            Server = new AccessControlServer(State, certificate, 0, new System.Security.Cryptography.X509Certificates.X509Certificate2(Path.Combine(certificates, "client.pem")));
            Server.RestPort = Rest.Port;
            Server.Start();

            Environment.SetEnvironmentVariable("TELVONEX_SECURE_ENTRY_ADDRESS", Server.Address);
            Environment.SetEnvironmentVariable("TELVONEX_SECURE_ENTRY_DATA", data);
        }

        public string Folder { get; }
        public string ServiceCertificateFile { get; }
        public AccessControlState State { get; }
        public AccessControlServer Server { get; }
        public RestServer Rest { get; }

        public void Dispose()
        {
            Server.Dispose();
            Rest.Dispose();
            Environment.SetEnvironmentVariable("TELVONEX_SECURE_ENTRY_ADDRESS", null);
            Environment.SetEnvironmentVariable("TELVONEX_SECURE_ENTRY_DATA", null);
        }

        /// <summary>
        /// The service's and the event server's certificates, made once per test run. Mono's
        /// WebSocket client checks the service's certificate against Mono's trust store only (not
        /// against the process-wide validation callback the plug-in pins it with), so the run
        /// trusts it there and takes it out again at the end.
        /// </summary>
        private static string MakeCertificates()
        {
            lock (CertificatesLock)
            {
                if (certificatesFolder == null)
                {
                    var folder = Path.Combine(Path.GetTempPath(), "telvonex-secureentry-certificates-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(folder);
                    OpenSsl(folder, "req -x509 -newkey rsa:2048 -nodes -keyout service.key -out service.pem -days 2 -subj /O=test-run-" + Guid.NewGuid().ToString("N") + "/CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1");
                    // Mono hands the plug-in's client key to its TLS library (BoringSSL) with each private part padded to
                    // full length: a part more than 8 bits shorter becomes a DER integer with a zero byte too many, which
                    // BoringSSL refuses, and the handshake fails. Such a key (about one in fifteen) is made again.
                    Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters key;
                    do
                    {
                        OpenSsl(folder, "req -x509 -newkey rsa:2048 -nodes -keyout client.pkcs8.key -out client.pem -days 2 -subj /CN=event-server");
                        OpenSsl(folder, "rsa -in client.pkcs8.key -out client.key -traditional");
                        key = (Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters)((Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair)new Org.BouncyCastle.OpenSsl.PemReader(new StringReader(File.ReadAllText(Path.Combine(folder, "client.key")))).ReadObject()).Private;
                    }
                    while (key.Exponent.BitLength < 2040 || new[] { key.DP, key.DQ, key.QInv }.Any(part => part.BitLength < 1016));

                    var trust = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
                    Directory.CreateDirectory(trust);
                    var hash = OpenSsl(folder, "x509 -hash -noout -in service.pem").Trim();
                    // The subject is the run's own, so no certificate of an earlier run stands under its hash.
                    var trusted = Path.Combine(trust, hash + ".0");
                    File.Copy(Path.Combine(folder, "service.pem"), trusted);
                    AppDomain.CurrentDomain.ProcessExit += (sender, e) => File.Delete(trusted);
                    AppDomain.CurrentDomain.DomainUnload += (sender, e) => File.Delete(trusted);
                    certificatesFolder = folder;
                }
                return certificatesFolder;
            }
        }

        private static string OpenSsl(string folder, string arguments)
        {
            var start = new ProcessStartInfo("openssl", arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("openssl " + arguments + ": " + error);
                }
                return output;
            }
        }
    }
}
