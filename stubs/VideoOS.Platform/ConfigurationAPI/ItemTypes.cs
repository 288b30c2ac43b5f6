// Stand-in for the VMS SDK (VideoOS.*): the names of the configuration API's item types (the ItemType of a
// ConfigurationItem). See the README.
namespace VideoOS.ConfigurationAPI
{
    public static class ItemTypes
    {
        public const string Camera = "Camera";
        public const string Microphone = "Microphone";
        public const string Metadata = "Metadata";
    }
}
