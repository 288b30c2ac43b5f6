/*
 * A bitmap shown on a card, with an optional link opened on click.
 */
using System.Windows.Media.Imaging;

namespace CameraAssistantExtension.Speaker.Legacy.Wizard
{
    public class TutorialImage
    {
        public BitmapImage TutorialBitmap { get; set; }

        public string BitmapImageLink { get; set; }
    }
}
