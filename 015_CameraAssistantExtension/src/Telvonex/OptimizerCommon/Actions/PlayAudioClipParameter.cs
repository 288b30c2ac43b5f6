using System.Collections.Generic;
using System.Runtime.Serialization;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Actions
{
    /// <summary>
    /// An audio clip preset: the clip to play either on an audio target (AudioTargetId) or on
    /// VMS speakers (Speakers), with the visual profile or custom text shown while it plays.
    /// AudioManagementMode is the mode the preset was made in; it plays only in that mode.
    /// </summary>
    [DataContract]
    public class PlayAudioClipParameter : IParameter
    {
        [DataMember]
        private List<string> speakerXml;

        [DataMember]
        public string ClipName { get; set; }

        [DataMember]
        public string AudioTargetId { get; set; }

        public List<FQID> Speakers { get; set; } = new List<FQID>();

        [DataMember]
        public int? VisualProfileId { get; set; }

        [DataMember]
        public string CustomText { get; set; }

        [DataMember]
        public AudioManagementMode? AudioManagementMode { get; set; }

        [OnSerializing]
        private void OnSerializing(StreamingContext context) => speakerXml = FqidListSerializer.ToXml(Speakers);

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) => Speakers = FqidListSerializer.FromXml(speakerXml);
    }
}
