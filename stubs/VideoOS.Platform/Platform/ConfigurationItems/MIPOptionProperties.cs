// Stand-in for the VMS SDK (VideoOS.*): one stored plug-in option set as XML. See the README.
namespace VideoOS.Platform.ConfigurationItems
{
    public class MIPOptionProperties
    {
        public string PropertiesXml { get; set; }
    }
}
