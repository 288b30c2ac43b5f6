// Stand-in for the VMS SDK (VideoOS.*): one allowed value of a configuration property. See the README.
namespace VideoOS.ConfigurationAPI
{
    public class ValueTypeInfo
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
