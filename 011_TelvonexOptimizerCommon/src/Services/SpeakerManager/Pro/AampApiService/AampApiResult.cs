/*
 * Result wrappers that pair certificate details with an optional typed Data payload from the AAMP
 * API.
 */
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService
{
    public class AampApiResult
    {
        public CertificateInfo CertificateInfo { get; set; }
    }

    public class AampApiResult<T> : AampApiResult
    {
        public T Data { get; set; }
    }
}
