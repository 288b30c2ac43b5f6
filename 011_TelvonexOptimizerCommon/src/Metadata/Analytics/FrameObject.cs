/*
 * Maps one Object element of an ONVIF sample frame for the XML serializer: its ObjectId attribute
 * and its Appearance and Behaviour children, which stay null when absent.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    /// <summary>
    /// One object of a sample frame.
    /// </summary>
    [Localizable(false)]
    [XmlType(Namespace = SampleFrame.Namespace)]
    public class FrameObject
    {
        [XmlAttribute("ObjectId")]
        public string ObjectId { get; set; }

        [XmlElement("Appearance")]
        public Appearance Appearance { get; set; }

        [XmlElement("Behaviour")]
        public Behaviour Behaviour { get; set; }
    }
}
