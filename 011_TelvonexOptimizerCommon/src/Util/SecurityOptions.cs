using System;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Same names and values as the Network.SecurityOptions members, so a cast between them keeps
    /// every flag.
    /// </summary>
    [Flags]
    public enum SecurityOptions
    {
        None = 0,

        /// <summary>
        /// Always authenticates with digest authentication unless forced https
        /// </summary>
        ForceDigest = 1,

        /// <summary>
        /// Always tries communicates over https unless server does not respond to https
        /// </summary>
        ForceHttps = 2,

        /// <summary>
        /// Validates the server's certificate (a device reached through a proxy)
        /// </summary>
        ValidateCertificate = 4,

        /// <summary>
        /// Validates that the certificate names the server
        /// </summary>
        ValidateHostname = 8
    }
}
