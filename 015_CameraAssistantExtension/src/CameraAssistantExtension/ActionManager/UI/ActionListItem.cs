/*
 * Draws one preset as a tile with its name, a formatted description, an icon for its action type
 * and a delete icon. A click on the tile or on any of its child controls raises SelectAction, and
 * a confirmed click on the delete icon raises DeleteAction. ApplyTheme sets the colors from
 * IsSelected and from whether the mouse is over the tile, and it runs again on each selection
 * change, mouse enter and mouse leave. The description text is a small markup that SetDescription
 * turns into RTF for display and into plain text for the tooltip.
 */
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;
using System;
using System.Windows.Forms;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.UI
{
    internal partial class ActionListItem : UserControl
    {
        public event EventHandler SelectAction;
        public event EventHandler DeleteAction;

        private ActionPreset actionPreset;
        private bool isSelected;

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                // The tile is recolored as soon as its selection changes.
                isSelected = value;
                ApplyTheme();
            }
        }
        public ActionPreset ActionPreset
        {
            get
            {
                return actionPreset;
            }

            set
            {
                actionPreset = value;

                // A null preset leaves the previous name and description on screen.
                if (actionPreset != null)
                {
                    nameLabel.Text = ActionPreset.Name;
                    SetDescription(ActionPreset?.Description);
                }
            }
        }

        public ActionListItem(ActionPreset actionPreset)
        {
            InitializeComponent();

            // Set before SetActionIcon, which reads ActionPreset.ActionType.
            ActionPreset = actionPreset;

            // Click events on child controls do not reach the parent's Click, so each child
            // clicked for selection gets the same handlers; deleteIcon is left out so that
            // deleting does not also select.
            AddListeners(this);
            AddListeners(tableLayoutPanel);
            AddListeners(nameLabel);
            AddListeners(description);
            AddListeners(icon);
            AddListeners(border);

            deleteIcon.Click += DeletePreset;

            // The hover colors stay on while the mouse is over the delete icon.
            deleteIcon.MouseEnter += (o, e) =>
            {
                ApplyTheme(true);
            };

            deleteIcon.MouseLeave += (o, e) =>
                ApplyTheme();

            // The icon is set before ApplyTheme so that the new image is the one tinted.
            SetActionIcon();
            ApplyTheme();
        }

        [System.ComponentModel.Localizable(false)]
        private void SetDescription(string text)
        {
            // A null description empties both the box and its tooltip.
            if (text == null)
            {
                description.Rtf = string.Empty;
                toolTip.SetToolTip(description, string.Empty);
                return;
            }

            // Each '|' in the text closes one paragraph and opens the next, and '[' and ']' switch
            // bold on and off; "Cam [A]|Mic" gives two paragraphs with "A" in bold.
            string paragraphStart = @"{\pard \sa100";
            string paragraphEnd = @"\par }";
            string paragraphSplit = paragraphEnd + paragraphStart;

            // Backslashes and braces in the description are escaped before the markup is turned
            // into RTF.
            description.Rtf = @"{\rtf1\pc " + paragraphStart +
                              text.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}")
                              .Replace("[", @"\b ").Replace("]", @"\b0 ")
                              .Replace("|", paragraphSplit) +
                              paragraphEnd + "}";

            // For the tooltip, '|' becomes a line break, the brackets are removed, and each comma
            // ends a line: "[Zoom],Pan|Tilt" gives "Zoom,", "Pan" and "Tilt" on three lines.
            string tooltipText = text.Replace("|", "\n").Replace("[", string.Empty).Replace("]", string.Empty)
                .Replace(",", ",\n");

            toolTip.SetToolTip(description, tooltipText);
        }

        private void AddListeners(Control control)
        {
            control.Click += ActionListItem_Click;
            control.MouseEnter += (o, e) =>
            {
                ApplyTheme(true);
            };
            control.MouseLeave += (o, e) =>
            {
                ApplyTheme();
            };
        }

        private void ApplyTheme(bool hover = false)
        {
            try
            {
                // Selected tiles use Blue0, or Blue1 on hover; unselected tiles use Grey2, or
                // Grey3 on hover.
                var bgColor = IsSelected ?
                    (hover ? DraraDex.Blue1 : DraraDex.Blue0) 
                    : (hover ? DraraDex.Grey3 : DraraDex.Grey2);

                BackColor = bgColor;
                description.BackColor = bgColor;

                nameLabel.ForeColor = DraraDex.Grey10;
                description.ForeColor = DraraDex.Grey10;

                var iconColor = IsSelected ? DraraDex.Blue4 : DraraDex.Grey7;
                // The current image is tinted again on each call, for the selected or unselected
                // color.
                icon.Image = ImageManipulator.Colorize(icon.Image, iconColor);
                deleteIcon.Image = ImageManipulator.Colorize(deleteIcon.Image, DraraDex.Grey7);

                // The border uses the same blue as the selected icon, or Grey3 when the tile is
                // not selected.
                var borderColor = isSelected ? DraraDex.Blue4 : DraraDex.Grey3;
                border.BackColor = borderColor;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void SetActionIcon()
        {
            // Only PlayAudioClip gets the speaker icon; every other type shows the generic preset
            // image.
            icon.Image = ActionPreset.ActionType switch
            {
                ActionType.PlayAudioClip => Resources.Speaker_24x24,
                _ => Resources.ActionPreset
            };
        }


        private void ActionListItem_Click(object sender, EventArgs e)
        {
            try
            {
                SelectAction?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void DeletePreset(object sender, EventArgs e)
        {
            try
            {
                var result = MessageBox.Show(Resources.ActionPresetDeleteText,
                    Resources.ActionPresetDeleteCaption,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                // Any answer other than Yes leaves the preset in place.
                if (result == DialogResult.Yes)
                {
                    DeleteAction?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
