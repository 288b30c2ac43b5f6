/*
 * Holds the dewarping viewer's options as a plain object that XmlSerializer writes and reads as
 * XML attributes, and each property keeps its initializer value when its attribute is missing from
 * the XML.
 */
using System.Xml;
using System.Xml.Serialization;
using VideoOS.Platform.Client;
using System.Windows.Forms;

namespace PelreTro.Option
{
    public class DewarpSettings
    {
        /// <summary>
        /// Saved under the attribute name Renderer, so renaming the property leaves saved files
        /// readable, but changing this name does not.
        /// </summary>
        [XmlAttribute("Renderer")]
        public bool IsCompatibilityMode { get; set; } = false;

        [XmlAttribute("ShowFPS")]
        public bool ShowFPS { get; set; } = false;

        [XmlAttribute("JoystickSensitivity")]
        public int JoystickSensitivity { get; set; } = 50;

        [XmlAttribute("ShowOverlay")]
        public bool ShowOverlay { get; set; } = true;

        [XmlAttribute("SnapshotPath")]
        public string SnapshotPath { get; set; } = @"C:\Snapshots";

        [XmlAttribute("EnableSnapshots")]
        public bool EnableSnapshots { get; set; } = true;

        [XmlAttribute("AllowOperatorControl")]
        public bool AllowOperatorControl { get; set; } = true;
    }
}
