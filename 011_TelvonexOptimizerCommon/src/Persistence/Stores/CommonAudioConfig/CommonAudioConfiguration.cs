/*
 * Data contract for shared audio settings: the management mode, the last chosen audio target,
 * whether the mode prompt was shown, a version stamp and the last clip chosen per target.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig
{
    [DataContract]
    internal class CommonAudioConfiguration
    {
        public CommonAudioConfiguration() { }

        public static Version CurrentVersion { get; } = new Version(1, 0);

        [IgnoreDataMember]
        public AudioManagementMode AudioManagementMode { get; set; }

        /// <summary>
        /// The enum is persisted through this int; a stored number that is no defined member, e.g.
        /// 99, reads back as Edge.
        /// </summary>
        [DataMember]
        public int AudioManagementModeInt
        {
            get
            {
                return (int)AudioManagementMode;
            }
            set
            {
                AudioManagementMode = Enum.IsDefined(typeof(AudioManagementMode), value) ? (AudioManagementMode)value : AudioManagementMode.Edge;
            }
        }

        [DataMember]
        public string LastSelectedAudioTargetId { get; set; }

        [DataMember]
        public bool ShownAudioManagementModePrompt { get; set; }

        [DataMember]
        public Version Version { get; private set; } = CurrentVersion;

        [DataMember]
        public Dictionary<string, string> LastSelectedAudioClipsForAudioTargets { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Deserialization runs no initializers, so a stored item without the dictionary gets an
        /// empty one here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (LastSelectedAudioClipsForAudioTargets == null)
            {
                LastSelectedAudioClipsForAudioTargets = new Dictionary<string, string>();
            }
        }
    }
}
