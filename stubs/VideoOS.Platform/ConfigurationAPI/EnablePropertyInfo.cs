// Stand-in for the VMS SDK (VideoOS.*): the enabled flag of a configuration item. See the README.
namespace VideoOS.ConfigurationAPI
{
    public class EnablePropertyInfo
    {
        public bool Enabled { get; set; } = true;
    }
}
