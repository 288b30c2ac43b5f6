/*
 * Holds the follow-server setting, serialized as an XML attribute and defaulting to true.
 */
using System.Xml.Serialization;

namespace PelreTro.Option
{
    public class DewarpSettingsFollowServer
    {
        [XmlAttribute("AllowOperatorControl")]
        public bool AllowOperatorControl { get; set; } = true;
    }
}
