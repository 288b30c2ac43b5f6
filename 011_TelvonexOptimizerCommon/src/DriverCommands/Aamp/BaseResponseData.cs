using System;
using System.Net;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.DriverCommands.Aamp
{
    /// <summary>
    /// The reply of every Aamp driver command: Code is the driver's own status, AampCode the
    /// status the audio manager server answered with (null when the server was not asked), and
    /// CertificateInfo the server certificate when it failed validation.
    /// </summary>
    public class BaseResponseData
    {
        public BaseResponseData(HttpStatusCode code, HttpStatusCode? aampCode = null, CertificateInfo certificateInfo = null)
        {
            Code = code;
            AampCode = aampCode;
            CertificateInfo = certificateInfo;
        }

        public HttpStatusCode Code { get; set; }

        public HttpStatusCode? AampCode { get; set; }

        public CertificateInfo CertificateInfo { get; set; }

        /// <summary>
        /// Throws AampDriverResponseException when the driver did not answer OK.
        /// </summary>
        public void EnsureSuccessStatusCode(string endpoint)
        {
            if (Code != HttpStatusCode.OK)
            {
                throw new AampDriverResponseException(
                    $"Driver command '{endpoint}' answered {(int)Code} ({Code}).", Code);
            }
        }
    }
}
