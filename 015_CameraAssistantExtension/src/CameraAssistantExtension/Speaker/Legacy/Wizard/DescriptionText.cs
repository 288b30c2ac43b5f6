/*
 * One part of a card's description, shown as a hyperlink when its link is a well-formed absolute
 * URI.
 */
namespace CameraAssistantExtension.Speaker.Legacy.Wizard
{
    public class DescriptionText
    {
        public string DescriptionString { get; set; }
        public string DescriptionLink { get; set; }
    }
}
