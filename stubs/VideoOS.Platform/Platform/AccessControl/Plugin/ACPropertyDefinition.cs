// Stand-in for the VMS SDK (VideoOS.*): a property a user enters when adding an access-control server. See the README.

namespace VideoOS.Platform.AccessControl.Plugin
{
    public class ACPropertyDefinition
    {
        public ACPropertyDefinition(string key, string name)
        {
            Key = key;
            Name = name;
        }

        public string Key { get; }
        public string Name { get; }
    }
}
