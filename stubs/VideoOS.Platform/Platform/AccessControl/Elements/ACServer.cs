// Stand-in for the VMS SDK (VideoOS.*): the access-control server element of a configuration (by convention the last element). See the README.

namespace VideoOS.Platform.AccessControl.Elements
{
    public class ACServer : ACElement
    {
        public ACServer(string id, string name, string iconKey, string description, string typeId)
            : base(id, name, iconKey, description)
        {
            TypeId = typeId;
        }

        public string TypeId { get; }
    }
}
