// Stand-in for the VMS SDK (VideoOS.*): a key and value of an access-control element, event or credential holder. See the README.

namespace VideoOS.Platform.AccessControl.Plugin
{
    public class ACProperty
    {
        public ACProperty(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public string Value { get; }
    }
}
