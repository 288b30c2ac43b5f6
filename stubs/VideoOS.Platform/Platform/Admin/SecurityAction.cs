// Stand-in for the VMS SDK (VideoOS.*): a permission a node offers to roles (id and display name). See the README.
namespace VideoOS.Platform.Admin
{
    public class SecurityAction
    {
        public SecurityAction(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }

        public override string ToString() => Name;
    }
}
