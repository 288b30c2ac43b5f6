// Stand-in for the VMS SDK (VideoOS.*): the detail of a configuration API fault raised when the management server failed the request (the SDK's second fault namespace). See the README.
using System.Runtime.Serialization;

namespace VideoOS.ConfigurationAPI.ConfigurationFaultException
{
    [DataContract]
    public class ServerExceptionFault
    {
        [DataMember]
        public string Message { get; set; }
    }
}
