using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Actions.Library
{
    /// <summary>
    /// The stored form of the action preset library: its format version, when it was last saved
    /// (local time) and the presets.
    /// </summary>
    [DataContract]
    internal class ActionPresetLibrary
    {
        [DataMember]
        public int Version { get; set; }

        [DataMember]
        public DateTime SaveDate { get; set; }

        [DataMember]
        public List<ActionPreset> Presets { get; set; } = new List<ActionPreset>();
    }
}
