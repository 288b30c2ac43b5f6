using System;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    /// Values are single bits so they can be combined, e.g. ForceHttps | ValidateCertificate is 6.
    /// </summary>
    [Flags]
    public enum SecurityOptions
    {
        /// <summary>
        /// Zero means no flag is set; a check like (options &amp; None) != 0 is never true.
        /// </summary>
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
        /// Validates if the certificate provided is issued by a known CA or is a self-signed certificate
        /// </summary>
        ValidateCertificate = 4,

        /// <summary>
        /// Validates if the hostname provided in the HttpWebRequest used for the communication matches the certificate:
        /// 1. The subject/subjectAlternateName CNÂ´s match the HttpWebRequest hostname
        /// 2. If the CN is a wildcard name,
        ///     1) Check that the certificate subject/subjectAlternateName is prefixed with a wildcard.
        ///     2) Check that the hostname provided in the HttpWebRequest only has a single '.' and the remaining part matches the certificate.
        /// </summary>
        ValidateHostname = 8
    }
}
