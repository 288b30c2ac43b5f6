// Stand-in for the VMS SDK (VideoOS.*): one node of the management server's configuration tree (path, type, properties, children). See the README.
namespace VideoOS.ConfigurationAPI
{
    public class ConfigurationItem
    {
        public string Path { get; set; }

        public string ParentPath { get; set; }

        public string ItemType { get; set; }

        public string DisplayName { get; set; }

        public Property[] Properties { get; set; } = new Property[0];

        public EnablePropertyInfo EnableProperty { get; set; } = new EnablePropertyInfo();

        public ConfigurationItem[] Children { get; set; } = new ConfigurationItem[0];

        public bool ChildrenFilled { get; set; }
    }
}
