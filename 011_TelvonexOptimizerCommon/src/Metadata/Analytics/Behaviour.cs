using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    /// <summary>
    /// How an object of a sample frame moves; Speed is present when the producer measures it.
    /// </summary>
    [Localizable(false)]
    [XmlType(Namespace = SampleFrame.Namespace)]
    public class Behaviour
    {
        [XmlElement("Speed")]
        public XmlElement Speed { get; set; }
    }
}
