using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Actions
{
    /// <summary>
    /// A named, saved set of settings for one action type. A new preset has an empty Id until the
    /// library saves it.
    /// </summary>
    [DataContract]
    [KnownType(typeof(OscParameter))]
    [KnownType(typeof(SirenParameter))]
    [KnownType(typeof(PlayAudioClipParameter))]
    public class ActionPreset
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public ActionType ActionType { get; set; }

        [DataMember]
        public IParameter Parameter { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
