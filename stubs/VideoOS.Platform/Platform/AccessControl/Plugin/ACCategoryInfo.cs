// Stand-in for the VMS SDK (VideoOS.*): a category of the plug-in's own (not built into the VMS). See the README.

namespace VideoOS.Platform.AccessControl.Plugin
{
    public class ACCategoryInfo
    {
        public enum ACTypes
        {
            Event,
            State,
            Command,
            Unit
        }

        public ACCategoryInfo(string id, string name, ACTypes type)
        {
            Id = id;
            Name = name;
            Type = type;
        }

        public string Id { get; }
        public string Name { get; }
        public ACTypes Type { get; }
    }
}
