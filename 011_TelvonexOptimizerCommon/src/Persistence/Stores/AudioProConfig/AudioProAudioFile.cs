/*
 * Immutable audio clip record with a required id, an optional display name and a required site
 * Guid.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig
{
    [DataContract]
    public class AudioProAudioFile
    {
        public AudioProAudioFile(string id, string name, Guid siteId)
        {
            // Id is checked before assignment, but the site check runs after Id and Name are set;
            // either failure throws, so no half-built object escapes.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("Audio file id cannot be null or empty", nameof(id));
            }

            Id = id;
            Name = name;

            if (siteId == Guid.Empty)
            {
                throw new ArgumentException("Site id cannot be empty", nameof(siteId));
            }

            SiteId = siteId;
        }

        [DataMember]
        public string Id { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public Guid SiteId { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
