using System.Xml.Serialization;

namespace PelreTro.Option
{    
    public class DewarpSettingsPrivate
    {
        /// <summary>
        /// The compatibility mode
        /// </summary>
        [XmlAttribute("Renderer")]
        public bool IsCompatibilityMode{ get; set; }

        /// <summary>
        /// The joystick sensitivity
        /// </summary>
        [XmlAttribute("JoystickSensitivity")]
        public int JoystickSensitivity { get; set; } = 50;

        /// <summary>
        /// Shows FPS
        /// </summary>
        [XmlAttribute("ShowFPS")]
        public bool ShowFPS { get; set; }

        /// <summary>
        /// Shows the overlay
        /// </summary>
        [XmlAttribute("ShowOverlay")]
        public bool ShowOverlay { get; set; } = true;

        /// <summary>
        /// The snapshot path
        /// </summary>
        [XmlAttribute("SnapshotPath")]
        public string SnapshotPath { get; set; } = @"C:\Snapshots";

        /// <summary>
        /// The enable snapshots
        /// </summary>
        [XmlAttribute("EnableSnapshots")]
        public bool EnableSnapshots { get; set; } = true;

        /// <summary>
        /// The allow dynamic view
        /// </summary>
        [XmlAttribute("DynamicResolution")]
        public bool DynamicResolution { get; set; } = true;
    }
}
