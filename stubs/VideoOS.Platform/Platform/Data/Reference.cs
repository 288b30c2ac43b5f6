// Stand-in for the VMS SDK (VideoOS.*): a device an alarm or event refers to. See the README.
namespace VideoOS.Platform.Data
{
    public class Reference
    {
        public FQID FQID { get; set; }
    }
}
