/*
 * Provides a clickable tab made of a rounded panel, an icon and a label. UpdateUi recomputes their
 * colours and font weight after each state change. A click on any of the four parts raises
 * Selected, and entering or leaving any part redraws the tab with or without the hover shade. The
 * theme starts as ExtendedTheme.Dark, and only an ExtendedTheme passed to ApplyTheme replaces it.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CameraAssistantExtension.ListManagement.LicensePlate.UI {
    internal partial class TabButton : UserControl, ISupportTheme {
        private bool isSelected = false;
        private ExtendedTheme currentTheme = ExtendedTheme.Dark;

        [Localizable(false)]
        public TabButton() {
            InitializeComponent();

            AddListeners(roundedPanel);
            AddListeners(content);
            AddListeners(text);
            AddListeners(icon);

            UpdateUi();
        }

        public event EventHandler Selected;
        public object Data { get; set; }
        public bool IsSelected {
            get => isSelected;
            set {
                isSelected = value;
                UpdateUi();
            }
        }
        public Image Icon {
            get => icon.Image;
            set {
                icon.Image = value;
                icon.Visible = value != null;
                UpdateUi();
            }
        }
        public override Font Font {
            get => text.Font;
            set {
                text.Font = value;
            }
        }
        public override string Text {
            get => text.Text;
            set => text.Text = value;
        }

        public void ApplyTheme(Theme theme) {
            if (theme is ExtendedTheme extendedTheme) {
                currentTheme = extendedTheme;
                UpdateUi();
            }
        }

        private void AddListeners(Control control) {
            // Each part gets the same handlers because clicks and mouse events go to the control
            // under the cursor, not to this container.
            control.Click += (object o, EventArgs e) => Selected?.Invoke(this, EventArgs.Empty);
            control.MouseEnter += (object o, EventArgs e) => UpdateUi(true);
            control.MouseLeave += (object o, EventArgs e) => UpdateUi();
        }

        private void UpdateUi(bool hover = false) {
            try {
                // A selected tab uses the theme's selected colours and ignores hover. An
                // unselected tab uses LightGrey under the mouse and LightestGrey otherwise. A
                // selected tab's border takes the fill colour, so it shows no separate outline.
                var fillColor = IsSelected ? currentTheme.SelectedBackColor : (hover ? currentTheme.LightGrey : currentTheme.LightestGrey);
                var foreColor = IsSelected ? currentTheme.SelectedForeColor : currentTheme.ForeColor;
                var borderColor = IsSelected ? fillColor : currentTheme.LightGrey;

                if (Icon != null) {
                    // The icon is recoloured to the text colour on every update, and the stored
                    // image is replaced with the recoloured one.
                    icon.Image = ImageManipulator.Colorize(icon.Image, foreColor);
                    icon.BackColor = fillColor;
                }

                icon.Visible = Icon != null;
                roundedPanel.BorderColor = borderColor;
                roundedPanel.FillColor = fillColor;
                text.ForeColor = foreColor;
                text.BackColor = fillColor;
                content.BackColor = fillColor;
                text.Font = new Font(text.Font, IsSelected ? FontStyle.Bold : FontStyle.Regular);
                this.BackColor = Color.Transparent;
            } catch (Exception ex) {
                // Exceptions raised while restyling are reported to the tracker and not rethrown
                // to the caller or the event handler.
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
