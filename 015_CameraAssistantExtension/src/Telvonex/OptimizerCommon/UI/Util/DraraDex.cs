/*
 * Holds shared colour constants used by the controls, such as the progress ring's default palette
 * and the link label's link colours.
 */
using System.Drawing;

namespace Telvonex.OptimizerCommon.UI.Util
{
    public static class DraraDex
    {
        /// <summary>
        /// Color.FromArgb with three arguments makes each colour fully opaque; within each numbered
        /// family the shades run from lightest at the lowest number to darkest at the highest.
        /// </summary>
        public static readonly Color Blue0 = Color.FromArgb(239, 249, 255);
        public static readonly Color Blue1 = Color.FromArgb(176, 233, 255);
        public static readonly Color Blue2 = Color.FromArgb(120, 217, 255);
        public static readonly Color Blue3 = Color.FromArgb(61, 200, 255);
        /// <summary>
        /// Blue4 and Blue5 are the link label's normal and active link colours.
        /// </summary>
        public static readonly Color Blue4 = Color.FromArgb(0, 157, 220);
        public static readonly Color Blue5 = Color.FromArgb(0, 130, 181);
        /// <summary>
        /// Green, together with Red and Grey2, forms the progress ring's default done, error and
        /// remaining colours.
        /// </summary>
        public static readonly Color Green = Color.FromArgb(141, 198, 63);
        public static readonly Color Grey1 = Color.FromArgb(250, 250, 250);
        public static readonly Color Grey2 = Color.FromArgb(244, 244, 244);
        public static readonly Color Grey3 = Color.FromArgb(230, 230, 230);
        public static readonly Color Grey4 = Color.FromArgb(205, 205, 205);
        public static readonly Color Grey5 = Color.FromArgb(178, 178, 178);
        public static readonly Color Grey6 = Color.FromArgb(140, 140, 140);
        public static readonly Color Grey7 = Color.FromArgb(102, 102, 102);
        public static readonly Color Grey8 = Color.FromArgb(77, 77, 77);
        public static readonly Color Grey9 = Color.FromArgb(55, 55, 55);
        public static readonly Color Grey10 = Color.FromArgb(43, 43, 43);
        public static readonly Color Grey11 = Color.FromArgb(31, 31, 31);
        public static readonly Color Red = Color.FromArgb(237, 26, 59);
        public static readonly Color Yellow1 = Color.FromArgb(255, 248, 227);
        public static readonly Color Yellow2 = Color.FromArgb(255, 233, 169);
        public static readonly Color Yellow3 = Color.FromArgb(255, 219, 110);
        public static readonly Color Yellow4 = Color.FromArgb(255, 204, 51);
        public static readonly Color Yellow5 = Color.FromArgb(240, 180, 0);
    }
}
