/*
 * Root of the reply document; its application elements are read directly into the list, with no
 * wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    [System.Serializable]
    [System.Xml.Serialization.XmlRoot("reply")]
    public class ApplicationListResponse
    {
        [System.Xml.Serialization.XmlElement("application")]
        public List<ApplicationInfo> ApplicationsList { get; set; }
    }
}
