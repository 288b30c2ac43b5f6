/*
 * Data contract for the legacy audio group configuration: a clip folder path, a version stamp and
 * a map from Guid to AudioGroup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig
{
    /// <summary>
    /// This class is used to store audio groups configuration in telvoNex wiz format.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CameraAssistantExtension.Speaker.Common.Config")]
    public class AudioConfiguration
    {
        /// <summary>
        /// Defaults to a folder under the machine-wide Common Documents directory.
        /// </summary>
        [DataMember]
        [Localizable(false)]
        public string MasterDirectory { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) +
                                    "\\MineNo for Milestone XProtect - Audio Clips\\";

        /// <summary>
        /// Stamped from the static CurrentVersion at construction, so CurrentVersion must be set
        /// before new instances are created; it stays 0 otherwise.
        /// </summary>
        [DataMember]
        public int Version { get; set; } = CurrentVersion;
        public AudioConfiguration()
        {
            FolderToAudioGroupMap = new Dictionary<Guid, AudioGroup>();
        }

        public static int CurrentVersion { get; set; }

        [DataMember]
        public Dictionary<Guid, AudioGroup> FolderToAudioGroupMap { get; set; }
    }
}
