/*
 * Small XML helpers. ToXml wraps one key and value as root containing the key element and returns
 * that root, which belongs to a new document. GetInnerText falls back to a default for a null
 * node. The key must be a valid XML name, or CreateElement throws.
 */
using System.Xml;

namespace PelreTro.Utility
{
    internal static class XmlHelper
    {
        internal static XmlElement ToXml(string key, string value)
        {
            var xmlDoc = new XmlDocument();
            var principalElement = xmlDoc.CreateElement("root");
            xmlDoc.AppendChild(principalElement);
            var element = xmlDoc.CreateElement(key);
            element.InnerText = value;
            principalElement.AppendChild(element);
            return principalElement;
        }

        internal static string GetInnerText(XmlNode xmlNode, string defaultValue)
        {
            return xmlNode != null ? xmlNode.InnerText : defaultValue;
        }
    }
}
