/*
 * Immutable zone record keyed by a non-empty id, with a site Guid and a required list of path
 * names whose last entry names the zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig
{
    [DataContract]
    public class AudioProZone
    {
        public AudioProZone(string id, List<string> path, Guid siteId)
        {
            Id = string.IsNullOrEmpty(id) ? throw new ArgumentException("Zone id cannot be null or empty", nameof(id)) : id;

            if (siteId == Guid.Empty)
            {
                throw new ArgumentException("Site id cannot be empty", nameof(siteId));
            }

            SiteId = siteId;

            Path = path ?? throw new ArgumentNullException(nameof(path));
        }

        [DataMember]
        public string Id { get; private set; }

        [DataMember]
        public List<string> Path { get; private set; }

        [DataMember]
        public Guid SiteId { get; private set; }

        /// <summary>
        /// Path ["Building", "Floor 2", "Lobby"] gives Name "Lobby" and ToString "Building -&gt;
        /// Floor 2 -&gt; Lobby"; an empty Path gives an empty Name.
        /// </summary>
        [IgnoreDataMember]
        public string Name { get { return Path.LastOrDefault() ?? string.Empty; } }

        public override string ToString()
        {
            return string.Join(" -> ", Path);
        }
    }
}
