using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig
{
    /// <summary>
    /// Must keep the same namespace as AudioGroup so stored legacy XML still maps onto this type.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CameraAssistantExtension.Speaker.Common.Config")]
    public class Zone : AudioGroup
    {
        /// <summary>
        /// Normal identification of the zone. FQID is used for leader speakers and is set when a leader zone is saved.
        /// </summary>
        [DataMember]
        public Guid IdGuid { get; set; } = Guid.Empty;

        /// <summary>
        /// Leader speakerfor this zone.
        /// </summary>
        [DataMember]
        public FQID Leader { get; set; }

        /// <summary>
        /// Contains all linked cameras for all speakers in this zone.
        /// </summary>
        [DataMember]
        public Dictionary<FQID, List<FQID>> SpeakerDictionary { get; set; } = new Dictionary<FQID, List<FQID>>();

        /// <summary>
        /// The camera that this zone is connected to..
        /// </summary>
        [DataMember]
        public FQID Owner { get; set; }

    }
}
