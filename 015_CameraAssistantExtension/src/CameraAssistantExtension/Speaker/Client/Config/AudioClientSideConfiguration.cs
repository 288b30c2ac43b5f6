/*
 * Data contract recording the last selected audio group id and, keyed by Guid, the last selected
 * media clip strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CameraAssistantExtension.Speaker.Client.Config
{
    [DataContract]
    public class AudioClientSideConfiguration
    {
        [DataMember]
        public Guid LastSelectedAudioGroupId { get; set; }

        /// <summary>
        /// New instances start with an empty map, not null.
        /// </summary>
        [DataMember]
        public Dictionary<Guid, string> LastSelectedMediaClips { get; set; } = new Dictionary<Guid, string>();
    }
}
