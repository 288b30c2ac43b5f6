using System.ComponentModel;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.Metadata
{
    /// <summary>
    /// Whether a metadata producer runs on one video channel of the device.
    /// </summary>
    [Localizable(false)]
    [DataContract]
    public class VideoChannel
    {
        [DataMember(Name = "channel")]
        public int Channel { get; set; }

        [DataMember(Name = "enabled")]
        public bool Enabled { get; set; }
    }
}
