// Stand-in for the VMS SDK (VideoOS.*): one party connected to the message communication. See the README.
namespace VideoOS.Platform.Messaging
{
    public class EndPointIdentityData
    {
        public FQID EndPointFQID { get; set; }
        public string IdentityName { get; set; }
    }
}
