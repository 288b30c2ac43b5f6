/*
 * Fixed RGB colours for the speaker UI: grey normal buttons, blue hovered buttons and a yellow
 * folder colour.
 */
using System.Drawing;

namespace CameraAssistantExtension.Speaker.Common
{
    static class AudioThemeColors
    {
        public static readonly Color NormalButtonState = Color.FromArgb(102, 102, 102);
        public static readonly Color HoverButtonState = Color.FromArgb(0, 157, 220);
        public static readonly Color FolderYellow = Color.FromArgb(255, 204, 51);
    }
}
