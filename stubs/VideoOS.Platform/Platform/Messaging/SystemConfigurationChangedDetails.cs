// Stand-in for the VMS SDK (VideoOS.*): one changed item of a SystemConfigurationChangedDetailsIndication. See the README.
namespace VideoOS.Platform.Messaging
{
    public class SystemConfigurationChangedDetails
    {
        public FQID FQID { get; set; }
    }
}
