/*
 * Holds the persisted audio edge settings: the zone list, a map from camera id to the ids of the
 * zones that camera belongs to, a format version and two flags.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace CameraAssistantExtension.Speaker.Common.AudioEdgeConfig
{
    [DataContract]
    internal class AudioEdgeConfiguration
    {
        [DataMember]
        public List<AudioEdgeZone> Zones { get; private set; } = new List<AudioEdgeZone>();

        [DataMember]
        public Dictionary<string, List<string>> CameraRelations { get; private set; } = new Dictionary<string, List<string>>();

        [DataMember]
        public System.Version Version { get; private set; } = CurrentVersion;

        /// <summary>
        /// CurrentVersion is not a data member. New instances stamp Version with it, and the
        /// service rejects any stored version that is newer than it or has a different major
        /// number.
        /// </summary>
        public static System.Version CurrentVersion { get; } = new System.Version(1, 0);

        [DataMember]
        public bool IsAudioEdgeMode { get; set; } = true;

        [DataMember]
        public bool ShownUpgradeToAudioEdgePrompt { get; set; } = false;


    }
}
