/*
 * Maps one application element from the device's XML reply, with each attribute copied onto a
 * same-named property.
 */
namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    [System.Serializable]
    public class ApplicationInfo
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "NiceName")]
        public string NiceName { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Vendor")]
        public string Vendor { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Version")]
        public string Version { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ApplicationID")]
        public string ApplicationID { get; set; }

        /// <summary>
        /// XmlSerializer parses this attribute as a LicenseStatus member name, and a value that
        /// matches no member makes deserialization throw InvalidOperationException.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "License")]
        public LicenseStatus License { get; set; }

        /// <summary>
        /// Kept as the raw attribute text with no date parsing, so any format the device sends is
        /// accepted unchanged.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "LicenseExpirationDate")]
        public string LicenseExpirationDate { get; set; }

        /// <summary>
        /// Like License, an unmatched Status value makes deserialization fail, while a missing
        /// attribute leaves the enum at its default value.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Status")]
        public Status Status { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ConfigurationPage")]
        public string ConfigurationPage { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "ValidationResult")]
        public string ValidationResult { get; set; }
    }
}
