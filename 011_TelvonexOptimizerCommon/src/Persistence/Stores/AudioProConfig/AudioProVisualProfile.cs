/*
 * Immutable visual profile record tied to a site, carrying a name, description, text message and
 * two paging default flags; ToString shows the name.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig
{
    [DataContract]
    public class AudioProVisualProfile
    {
        public AudioProVisualProfile(string id, string name, string description, string textMessage, bool isDefaultForPaging, bool isDefaultAndEnabledForPaging, Guid siteId)
        {
            // Id and Name must be non-empty; Description and TextMessage may be null or empty.
            Id = string.IsNullOrEmpty(id) ? throw new ArgumentException("Id cannot be null or empty", nameof(id)) : id;
            Name = string.IsNullOrEmpty(name) ? throw new ArgumentException("Name cannot be null or empty", nameof(name)) : name;
            Description = description;
            TextMessage = textMessage;
            // The two flags are stored independently; the constructor does not check them against
            // each other.
            IsDefaultForPaging = isDefaultForPaging;
            IsDefaultAndEnabledForPaging = isDefaultAndEnabledForPaging;

            // As in AudioProAudioFile, the site check comes after the other fields are set, and a
            // throw discards the object.
            if (siteId == Guid.Empty)
            {
                throw new ArgumentException("Site id cannot be empty", nameof(siteId));
            }

            SiteId = siteId;
        }

        [DataMember]
        public string Id { get; private set; }

        [DataMember]
        public Guid SiteId { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Description { get; private set; }

        [DataMember]
        public string TextMessage { get; private set; }

        [DataMember]
        public bool IsDefaultForPaging { get; private set; }

        [DataMember]
        public bool IsDefaultAndEnabledForPaging { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
