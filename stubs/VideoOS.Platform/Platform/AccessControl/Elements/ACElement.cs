// Stand-in for the VMS SDK (VideoOS.*): one element of an access-control configuration; elements are equal when their kind and id are. See the README.

namespace VideoOS.Platform.AccessControl.Elements
{
    public abstract class ACElement
    {
        protected ACElement(string id, string name, string iconKey, string description)
        {
            Id = id;
            Name = name;
            IconKey = iconKey;
            Description = description;
        }

        public string Id { get; }
        public string Name { get; }
        public string IconKey { get; }
        public string Description { get; }

        public override bool Equals(object obj) => obj is ACElement other && other.GetType() == GetType() && other.Id == Id;

        public override int GetHashCode() => (Id ?? string.Empty).GetHashCode() ^ GetType().GetHashCode();

        public override string ToString() => GetType().Name + " " + Id + " (" + Name + ")";
    }
}
