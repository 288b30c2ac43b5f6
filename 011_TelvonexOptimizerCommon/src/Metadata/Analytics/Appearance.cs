using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    /// <summary>
    /// How an object of a sample frame looks; an element is present when the producer describes it.
    /// </summary>
    [Localizable(false)]
    [XmlType(Namespace = SampleFrame.Namespace)]
    public class Appearance
    {
        [XmlElement("Shape")]
        public XmlElement Shape { get; set; }

        [XmlElement("Class")]
        public XmlElement Class { get; set; }

        [XmlElement("VehicleInfo")]
        public XmlElement VehicleInfo { get; set; }

        [XmlElement("Color")]
        public XmlElement Color { get; set; }

        [XmlElement("HumanBody")]
        public XmlElement HumanBody { get; set; }

        [XmlElement("LicensePlateInfo")]
        public XmlElement LicensePlateInfo { get; set; }
    }
}
