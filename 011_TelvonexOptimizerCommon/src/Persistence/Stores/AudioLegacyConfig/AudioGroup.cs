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
    /// Contains the definitions of an audio group or folder of audio groups.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CameraAssistantExtension.Speaker.Common.Config")]
    public class AudioGroup
    {
        /// <summary>
        /// This backing field is not a data member, so exceptions are never serialized and stay
        /// empty after loading.
        /// </summary>
        private List<AudioException> exceptions = new List<AudioException>();

        /// <summary>
        /// List of all linked cameras.
        /// </summary>
        [DataMember]
        public List<FQID> CameraList { get; set; } = new List<FQID>();

        /// <summary>
        /// Whether to show the group in the side panel list.
        /// </summary>
        [DataMember]
        public bool ShowInSidePanelList { get; set; } = true;

        /// <summary>
        /// List of all linked speakers.
        /// </summary>
        [DataMember]
        public List<FQID> SpeakerList { get; set; } = new List<FQID>();

        /// <summary>
        /// Volume of the group. Default to 100%
        /// </summary>
        [DataMember]
        public int Volume { get; set; } = 100;

        /// <summary>
        /// List of child zones.
        /// </summary>
        [DataMember]
        public List<Zone> ZoneList { get; set; } = new List<Zone>();

        /// <summary>
        /// The constructor is skipped by DataContractSerializer, which is why the getter below
        /// recreates the list when it is null.
        /// </summary>
        public AudioGroup()
        {
            AudioExceptions = new List<AudioException>();
        }

        /// <summary>
        /// List of exceptions, dates when the group is not active.
        /// </summary>
        public List<AudioException> AudioExceptions
        {
            [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "exceptionList")]
            get
            {
                if (exceptions == null)
                {
                    var exceptionList = new List<AudioException>();
                    exceptions = exceptionList;
                }

                return exceptions;
            }
            [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "exceptionList")]
            set
            {
                // This null check has no effect on the result, because the value is overwritten on
                // the next line.
                if (exceptions == null)
                {
                    var exceptionList = new List<AudioException>();
                    exceptions = exceptionList;
                }

                exceptions = value;
            }
        }

        [DataMember]
        public bool GroupWideVolume { get; set; }

        /// <summary>
        /// Main identification of the group, defined in the SDK.
        /// </summary>
        [DataMember]
        public FQID Id { get; set; }

        /// <summary>
        /// Not a data member, so it is always false after deserialization.
        /// </summary>
        public bool IsFolder { get; set; }

        /// <summary>
        /// Directory for audio clips and messages in this zone.
        /// </summary>
        [DataMember]
        public string MediaDirectory { get; set; }

        /// <summary>
        /// Name of the zone group.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Use to make a structure of parent-child groups.
        /// </summary>
        [DataMember]
        public Guid Parent { get; set; }

    }
}
