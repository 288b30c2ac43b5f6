// Stand-in for the VMS SDK (VideoOS.*): a command of the plug-in that the VMS offers outside the elements. See the README.

namespace VideoOS.Platform.AccessControl.Plugin
{
    public class ACExternalCommand
    {
        public ACExternalCommand(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
    }
}
