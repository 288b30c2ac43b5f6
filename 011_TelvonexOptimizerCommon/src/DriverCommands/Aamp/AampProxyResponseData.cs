using System.Net;

namespace Telvonex.OptimizerCommon.DriverCommands.Aamp
{
    /// <summary>
    /// Reply of "POST:api/v1/proxy": Data holds the server's result serialized as JSON text.
    /// </summary>
    public class AampProxyResponseData : BaseResponseData
    {
        public AampProxyResponseData(string data)
            : base(HttpStatusCode.OK, HttpStatusCode.OK)
        {
            Data = data;
        }

        public string Data { get; set; }
    }
}
