/*
 * Root data contract for the AudioPro configuration, holding sites, zones, audio files, visual
 * profiles, a camera-to-zone-id map and a version stamp checked by AudioProConfigurationService.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig
{
    [DataContract]
    class AudioProConfiguration
    {
        public AudioProConfiguration() { }

        /// <summary>
        /// New instances are stamped 1.0; stored copies keep whatever version they were saved with.
        /// </summary>
        public static Version CurrentVersion { get; } = new Version(1, 0);

        [DataMember]
        public List<AudioProSite> Sites { get; private set; } = new List<AudioProSite>();

        [DataMember]
        public List<AudioProZone> Zones { get; private set; } = new List<AudioProZone>();

        [DataMember]
        public List<AudioProAudioFile> AudioFiles { get; private set; } = new List<AudioProAudioFile>();

        [DataMember]
        public List<AudioProVisualProfile> VisualProfiles { get; private set; } = new List<AudioProVisualProfile>();

        [DataMember]
        public Dictionary<string, List<string>> CameraRelations { get; private set; } = new Dictionary<string, List<string>>();

        [DataMember]
        public Version Version { get; private set; } = CurrentVersion;

        /// <summary>
        /// DataContractSerializer skips constructors and initializers, so a stored item written
        /// without VisualProfiles would leave it null; this restores an empty list.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (VisualProfiles == null)
            {
                VisualProfiles = new List<AudioProVisualProfile>();
            }
        }
    }
}
