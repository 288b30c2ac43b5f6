// Stand-in for the VMS SDK (VideoOS.*): the detail of a configuration API fault raised when the call named an item or value the server does not accept. See the README.
using System.Runtime.Serialization;

namespace VideoOS.ConfigurationApi.ClientService
{
    [DataContract]
    public class ArgumentExceptionFault
    {
        [DataMember]
        public string Message { get; set; }
    }
}
