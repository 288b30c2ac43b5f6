using System.Net;

namespace Telvonex.OptimizerCommon.DriverCommands.Aamp
{
    /// <summary>
    /// Reply of "POST:api/v1/audio-clip": by default the driver and the server both answered OK.
    /// </summary>
    public class TriggerAudioClipResponseData : BaseResponseData
    {
        public TriggerAudioClipResponseData()
            : base(HttpStatusCode.OK, HttpStatusCode.OK)
        {
        }
    }
}
