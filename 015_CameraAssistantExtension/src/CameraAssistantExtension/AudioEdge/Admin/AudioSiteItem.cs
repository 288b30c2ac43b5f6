/*
 * Wraps a deserialized AudioSite for the admin UI by copying its identity and leader details into
 * read-only properties. The three zone lists start empty and can be filled or replaced by callers.
 */
using System.Collections.Generic;
using CameraAssistantExtension.AudioEdge.Admin.AudioSiteApi.JsonDeserialization;

namespace CameraAssistantExtension.AudioEdge.Admin
{
    class AudioSiteItem
    {


        public List<Zone> PagingZones { get; set; } = new List<Zone>();
        public List<Zone> PhysicalZones { get; set; } = new List<Zone>();
        public List<Zone> Devices { get; set; } = new List<Zone>();

        public AudioSiteItem(AudioSite deserializedSite)
        {
            Id = deserializedSite.Id;
            Name = deserializedSite.Name;
            // The site's leader address is exposed under the name LeaderIp.
            LeaderIp = deserializedSite.LeaderAddress;
            LeaderSerialNumber = deserializedSite.LeaderSerialNumber;

            
        }



        public string Id { get; private set; }
        public string Name { get; private set; }
        public string LeaderIp { get; private set; }
        public string LeaderSerialNumber { get; private set; }
    }
}
