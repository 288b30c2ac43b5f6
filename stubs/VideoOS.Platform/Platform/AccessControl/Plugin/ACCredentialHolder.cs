// Stand-in for the VMS SDK (VideoOS.*): a credential holder (cardholder) with picture and properties. See the README.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace VideoOS.Platform.AccessControl.Plugin
{
    /// <summary>
    /// Credential holder record; null type or property sequences become empty lists, copied once.
    /// </summary>
    public class ACCredentialHolder
    {
        public ACCredentialHolder(string id, string name, IEnumerable<string> credentialHolderTypes, Image picture, IEnumerable<ACProperty> properties)
        {
            Id = id;
            Name = name;
            CredentialHolderTypes = (credentialHolderTypes ?? Enumerable.Empty<string>()).ToList();
            Picture = picture;
            Properties = (properties ?? Enumerable.Empty<ACProperty>()).ToList();
        }

        public string Id { get; }
        public string Name { get; }
        public List<string> CredentialHolderTypes { get; }
        public Image Picture { get; }
        public List<ACProperty> Properties { get; }
    }
}
