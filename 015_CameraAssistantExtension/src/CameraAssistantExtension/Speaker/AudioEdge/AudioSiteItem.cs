using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization;
using System;
using System.Collections.Generic;

namespace CameraAssistantExtension.Speaker.AudioEdge
{
    /// <summary>
    /// A representation of an AudioEdge Site
    /// </summary>
    internal class AudioSiteItem
    {
        /// <summary>
        /// The list of all Paging Zones on the AudioEdge Site
        /// </summary>
        public List<AudioEdgeZone> PagingZones { get; set; } = new List<AudioEdgeZone>();

        /// <summary>
        /// The list of all Physical Zones on the AudioEdge Site
        /// </summary>
        public List<AudioEdgeZone> PhysicalZones { get; set; } = new List<AudioEdgeZone>();

        /// <summary>
        /// The list of all Devices on the AudioEdge Site
        /// </summary>
        public List<AudioEdgeZone> Devices { get; set; } = new List<AudioEdgeZone>();

        /// <summary>
        /// The Id of the AudioEdge Site
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// The Name of the AudioEdge Site
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The IP address of the Leader on the AudioEdge Site
        /// </summary>
        public string LeaderIp { get; private set; }

        /// <summary>
        /// The serial number of the Leader on the AudioEdge Site
        /// </summary>
        public string LeaderSerialNumber { get; private set; }

        /// <summary>
        /// The version of the AudioSiteApi that is supported by the site
        /// </summary>
        public Version Version { get; private set; }

        /// <summary>
        /// Whether or not the site has an available Leader, ie. meets the prerequisites for use on a VMS Site
        /// </summary>
        public bool Available { get; private set; }

        /// <summary>
        /// Instantiates a new AudioSiteItem from a deserialized JSON AudioSite
        /// </summary>
        /// <param name="audioSite">The deserialized JSON AudioSite</param>
        public AudioSiteItem(AudioSite audioSite)
        {
            Id = audioSite.Id;
            Name = audioSite.Name;
            LeaderIp = audioSite.LeaderAddress;
            LeaderSerialNumber = audioSite.LeaderSerialNumber;
            // TryParse fails on a missing or malformed ApiVersion, which leaves Version null.
            // "3.8" gives Major 3 and Minor 8.
            Version = Version.TryParse(audioSite?.ApiVersion, out Version parsedVersion) ? parsedVersion : null;
            // Availability rests only on the Leader object, not on LeaderAddress, so a site can
            // carry a LeaderIp and still be unavailable.
            Available = audioSite.Leader != null;
        }
    }

}
