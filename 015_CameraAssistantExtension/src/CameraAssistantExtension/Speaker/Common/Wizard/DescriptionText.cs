using System.ComponentModel;
using System.Windows;

namespace CameraAssistantExtension.Speaker.Common.Wizard
{
    // <summary>
    // Contains a Description String and a Link String.The Link String is the website destination 
    // that is supposed to open when the Link is clicked in the Wizard.
    // </summary>
    public class DescriptionText
    {
        public string DescriptionString { get; set; }
        /// <summary>
        /// Holds the address that opens when the link shown with DescriptionString is clicked in
        /// the wizard.
        /// </summary>
        public string DescriptionLink { get; set; }
    }
}
