/*
 * Failure kinds for API calls: certificate, connection, or HTTP error status.
 */
namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService
{
    public enum AampApiErrorType
    {
        Certificate,
        NoConnection,
        HttpErrorStatus,
    }
}
