// Stand-in for the VMS SDK (VideoOS.*): the detail of a configuration API fault raised when the management server failed while handling the call. See the README.
using System.Runtime.Serialization;

namespace VideoOS.ConfigurationApi.ClientService
{
    [DataContract]
    public class ServerExceptionFault
    {
        [DataMember]
        public string Message { get; set; }
    }
}
