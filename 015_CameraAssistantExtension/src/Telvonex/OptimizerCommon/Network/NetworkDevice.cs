/*
 * Connection settings for one device. Only the constructor assigns them, and DeviceDriver reads
 * them on every request to pick scheme, port, credentials and certificate rules.
 */
namespace Telvonex.OptimizerCommon.Network
{
    public class NetworkDevice
    {
        public NetworkDevice(string host, string userName, string password, int httpPort, int httpsPort, SecurityOptions securityOptions)
        {
            this.Host = host;
            this.UserName = userName;
            this.Password = password;
            this.HttpPort = httpPort;
            this.HttpsPort = httpsPort;
            this.SecurityOptions = securityOptions;
        }

        public string Host { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public int HttpPort { get; private set; }

        public int HttpsPort { get; private set; }

        /// <summary>
        /// A flag set tested with HasFlag. ForceHttps, ForceDigest, ValidateHostname and
        /// ValidateCertificate each change DeviceDriver's behaviour.
        /// </summary>
        public SecurityOptions SecurityOptions { get; private set; }
    }
}
