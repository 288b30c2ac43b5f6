using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig
{
    /// <summary>
    /// Namespace and member names form the stored XML contract; renaming them makes existing data
    /// unreadable.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CameraAssistantExtension.Speaker.Common.AudioEdgeConfig")]
    internal class AudioEdgeConfiguration // 2023-11-25 Handle long-term support and xml compatibility if changing this
    {
        /// <summary>
        /// Bump minor for additive changes readable by older clients; a major bump makes older
        /// clients reject the data.
        /// </summary>
        public static Version CurrentVersion { get; } = new Version(major: 1, minor: 0);

        [DataMember] public List<AudioEdgeZone> Zones { get; private set; } = new List<AudioEdgeZone>();

        /// <summary>
        /// Mapping of Milestone camera IDs and ID of <see cref="AudioEdgeZone"/>s. 
        /// </summary>
        [DataMember] public Dictionary<string, List<string>> CameraRelations { get; private set; } =
            new Dictionary<string, List<string>>();

        // Version history
        // 1.0 Release

        [DataMember] public Version Version { get; private set; } = CurrentVersion;
        /// <summary>
        /// Defaults apply to new objects only; data read from storage keeps the stored values, and
        /// a member missing from stored XML gets the type's default, not this initializer.
        /// </summary>
        [DataMember] public bool IsAudioEdgeMode { get; set; } = true;
        [DataMember] public bool ShownUpgradeToAudioEdgePrompt { get; set; } = false;
    }
}
