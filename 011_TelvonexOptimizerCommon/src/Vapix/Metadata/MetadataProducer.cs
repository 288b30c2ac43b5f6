using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.Metadata
{
    /// <summary>
    /// A source of analytics metadata on the device and the video channels it is enabled on.
    /// SampleFrameXML is only filled when a sample frame was asked for.
    /// </summary>
    [Localizable(false)]
    [DataContract]
    public class MetadataProducer
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "videochannels")]
        public List<VideoChannel> VideoChannels { get; set; } = new List<VideoChannel>();

        [DataMember(Name = "sampleFrameXML")]
        public string SampleFrameXML { get; set; }
    }
}
