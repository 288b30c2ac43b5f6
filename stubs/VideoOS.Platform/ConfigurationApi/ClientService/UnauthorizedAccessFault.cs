// Stand-in for the VMS SDK (VideoOS.*): the detail of a configuration API fault raised when the user may not read or change the configuration item. See the README.
using System.Runtime.Serialization;

namespace VideoOS.ConfigurationApi.ClientService
{
    [DataContract]
    public class UnauthorizedAccessFault
    {
        [DataMember]
        public string Message { get; set; }
    }
}
