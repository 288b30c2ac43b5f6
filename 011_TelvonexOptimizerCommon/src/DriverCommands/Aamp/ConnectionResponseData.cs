using System.Net;

namespace Telvonex.OptimizerCommon.DriverCommands.Aamp
{
    /// <summary>
    /// Reply of "GET:api/v1/connection": by default the driver and the server both answered OK.
    /// </summary>
    public class ConnectionResponseData : BaseResponseData
    {
        public ConnectionResponseData()
            : base(HttpStatusCode.OK, HttpStatusCode.OK)
        {
        }
    }
}
