using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    /// <summary>
    /// The sample frame a metadata producer gives to show what it can describe: objects whose
    /// appearance and behaviour elements are present for each kind of data it delivers.
    /// </summary>
    [Localizable(false)]
    [XmlRoot("SampleFrame", Namespace = Namespace)]
    public class SampleFrame
    {
        public const string Namespace = "http://www.onvif.org/ver10/schema";

        [XmlElement("Object")]
        public List<FrameObject> ObjectList { get; set; }
    }
}
