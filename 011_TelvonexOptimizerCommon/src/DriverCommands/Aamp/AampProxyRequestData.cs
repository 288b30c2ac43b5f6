namespace Telvonex.OptimizerCommon.DriverCommands.Aamp
{
    /// <summary>
    /// Request of "POST:api/v1/proxy": the read-only server query to forward.
    /// </summary>
    public class AampProxyRequestData
    {
        public AampProxyRequestData(AampApiProxyEndpoint endpoint)
        {
            Endpoint = endpoint;
        }

        public AampApiProxyEndpoint Endpoint { get; set; }
    }
}
