/*
 * Supplies the fixed, untranslated text values that name the average, variable and constant
 * bitrate control modes.
 */
using System.ComponentModel;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    [Localizable(false)]
    internal class BitrateControlModes
    {
        public static string Average => "AverageBitRate";
        public static string Variable => "VariableBitRate";
        public static string Constant => "ConstantBitRate";
    }
}
