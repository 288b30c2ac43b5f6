/*
 * Data for one introduction card: a title, description parts in display order, and images.
 */
using System.Collections.Generic;

namespace CameraAssistantExtension.Speaker.Legacy.Wizard
{
    public class TutorialCard
    {
        public string TitleText { get; set; }

        public List<DescriptionText> DescriptionTexts { get; set; }

        public List<TutorialImage> TutorialImages { get; set; }
    }
}
