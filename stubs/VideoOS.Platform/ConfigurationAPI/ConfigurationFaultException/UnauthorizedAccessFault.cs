// Stand-in for the VMS SDK (VideoOS.*): the detail of a configuration API fault raised when the user may not read or change the configuration item (the SDK's second fault namespace). See the README.
using System.Runtime.Serialization;

namespace VideoOS.ConfigurationAPI.ConfigurationFaultException
{
    [DataContract]
    public class UnauthorizedAccessFault
    {
        [DataMember]
        public string Message { get; set; }
    }
}
