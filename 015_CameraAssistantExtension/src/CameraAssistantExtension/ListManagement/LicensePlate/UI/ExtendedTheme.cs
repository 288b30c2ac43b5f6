/*
 * Extends the shared Theme with extra grey levels and with icon, link and button colours, and
 * provides two ready-made instances, Light and Dark. Controls read these colour roles instead of
 * fixed colours. The window picks one instance from the platform's theme type and passes it down
 * to its controls. Both instances are static and shared, so setting any public property on one
 * changes the colour wherever that instance is used.
 */
using System.ComponentModel;
using System.Drawing;

using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;

namespace CameraAssistantExtension.ListManagement.LicensePlate.UI {
    [Localizable(false)]
    class ExtendedTheme : Theme {
        public Color MidGrey { get; set; }
        public Color LightGrey { get; set; }
        public Color LightestGrey { get; set; }
        /// <summary>
        /// DarkGrey and DarkestGrey have private setters, so only initialisers inside this class,
        /// such as the two instances below, can assign them.
        /// </summary>
        public Color DarkGrey { get; private set; }
        public Color DarkestGrey { get; private set; }
        public Color IconColor { get; set; }
        public Color IconMouseOverColor { get; set; }
        public Color LinkColor { get; set; }
        public Color ActiveLinkColor { get; set; }
        public Color ButtonBackColor { get; set; }
        public Color ButtonForeColor { get; set; }
        public Color ButtonMouseOverBackColor { get; set; }

        /// <summary>
        /// The Light instance assigns the grey roles from Grey2 for LightestGrey up to Grey9 for
        /// DarkestGrey, while Dark runs them the other way, with LightestGrey at Grey9 and
        /// DarkestGrey at Grey3.
        /// </summary>
        public static readonly ExtendedTheme Light = new ExtendedTheme {
            Name = "Light",
            BackColor = Color.White,
            ForeColor = Color.Black,
            SelectedBackColor = DraraDex.Blue4,
            SelectedForeColor = Color.White,
            DarkestGrey = DraraDex.Grey9,
            DarkGrey = DraraDex.Grey7,
            MidGrey = DraraDex.Grey5,
            LightGrey = DraraDex.Grey3,
            LightestGrey = DraraDex.Grey2,
            IconColor = DraraDex.Grey7,
            IconMouseOverColor = DraraDex.Blue4,
            BorderColor = DraraDex.Grey3,
            LinkColor = DraraDex.Blue4,
            ActiveLinkColor = DraraDex.Blue5,
            ButtonBackColor = DraraDex.Blue4,
            ButtonMouseOverBackColor = DraraDex.Blue4,
            ButtonForeColor = Color.White,
            ThemeHint = ThemeHint.Light
        };

        /// <summary>
        /// In both themes ButtonMouseOverBackColor equals ButtonBackColor, so buttons that use
        /// these roles show no colour change on hover.
        /// </summary>
        public static readonly ExtendedTheme Dark = new ExtendedTheme {
            Name = "Dark",
            BackColor = DraraDex.Grey10,
            ForeColor = DraraDex.Grey2,
            SelectedBackColor = DraraDex.Blue4,
            SelectedForeColor = Color.White,
            DarkestGrey = DraraDex.Grey3,
            DarkGrey = DraraDex.Grey5,
            MidGrey = DraraDex.Grey7,
            LightGrey = DraraDex.Grey8,
            LightestGrey = DraraDex.Grey9,
            BorderColor = DraraDex.Grey8,
            IconColor = DraraDex.Grey5,
            IconMouseOverColor = DraraDex.Blue4,
            LinkColor = DraraDex.Blue4,
            ActiveLinkColor = DraraDex.Blue5,
            ButtonBackColor = DraraDex.Blue4,
            ButtonMouseOverBackColor = DraraDex.Blue4,
            ButtonForeColor = Color.White,
            ThemeHint = ThemeHint.Dark
        };
    }
}
