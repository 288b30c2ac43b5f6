// Stand-in for the VMS SDK (VideoOS.*): one credential holder found by a search. See the README.
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public class ACCredentialHolderSearchResult
    {
        public ACCredentialHolderSearchResult(string id, string name, IEnumerable<string> credentialHolderTypes)
        {
            Id = id;
            Name = name;
            CredentialHolderTypes = (credentialHolderTypes ?? Enumerable.Empty<string>()).ToList();
        }

        public string Id { get; }
        public string Name { get; }
        public List<string> CredentialHolderTypes { get; }
    }
}
