using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// Reads a metadata packet (a metadata stream document): which kinds of data it holds and its
    /// events. Elements are matched by local name, so any namespace prefix the device uses works.
    /// </summary>
    [Localizable(false)]
    internal static class MetadataXmlParser
    {
        /// <summary>
        /// The kinds of data in the packet; its events are added to events. Throws
        /// System.Xml.XmlException for text that is not XML.
        /// </summary>
        public static MetadataXmlDataType Parse(string metadata, DateTime packetTime, List<SimpleEvent> events)
        {
            var dataType = MetadataXmlDataType.None;
            XElement root = XElement.Parse(metadata);

            foreach (XElement element in root.DescendantsAndSelf())
            {
                switch (element.Name.LocalName)
                {
                    case "NotificationMessage":
                        dataType |= MetadataXmlDataType.Events;
                        events.Add(ReadEvent(element, packetTime));
                        break;
                    case "PTZStatus":
                        dataType |= MetadataXmlDataType.Ptz;
                        break;
                    case "Frame":
                        dataType |= MetadataXmlDataType.AnalyticsFrame;
                        if (element.Elements().Any(e => e.Name.LocalName == "Extension"))
                        {
                            dataType |= MetadataXmlDataType.AnalyticsExtension;
                        }
                        break;
                }
            }

            return dataType;
        }

        private static SimpleEvent ReadEvent(XElement notification, DateTime packetTime)
        {
            string topic = Child(notification, "Topic")?.Value.Trim();
            XElement message = Child(Child(notification, "Message"), "Message");

            DateTime time = packetTime;
            string utcTime = (string)message?.Attribute("UtcTime");
            if (utcTime != null)
            {
                time = DateTime.Parse(utcTime, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            }

            return new SimpleEvent(topic, time, ReadItems(Child(message, "Source")), ReadItems(Child(message, "Data")));
        }

        private static SimpleItemList ReadItems(XElement holder)
        {
            var list = new SimpleItemList();
            if (holder != null)
            {
                foreach (XElement item in holder.Elements().Where(e => e.Name.LocalName == "SimpleItem"))
                {
                    list.Items.Add(new SimpleItem((string)item.Attribute("Name"), (string)item.Attribute("Value")));
                }
            }

            return list;
        }

        private static XElement Child(XElement parent, string localName) =>
            parent?.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
    }
}
