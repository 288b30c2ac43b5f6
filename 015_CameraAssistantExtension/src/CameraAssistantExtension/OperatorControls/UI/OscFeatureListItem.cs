/*
 * Shows one feature row for one or more devices: an icon, the display name, one header action icon
 * and a description, all refreshed from the MultiDeviceFeatureState whenever that property is
 * assigned. Clicks on the toggle or delete picture go through FireToggleEvent, which raises
 * EnableFeature or DisableFeature for the owner to act on and starts the marquee bar as a busy
 * indicator. UpdateUi stops that bar, so it runs until the owner assigns a refreshed state. Which
 * header icon appears depends on whether the state is an orphan, can be toggled, or neither.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Controls;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Common.Util;
using CameraAssistantExtension.OperatorControls.Services;

namespace CameraAssistantExtension.OperatorControls.UI
{
    /// <summary>
    /// Represents an item in the feature list.
    /// </summary>
    internal partial class OscFeatureListItem : UserControl
    {
        /// <summary>
        /// Fires when this item’s feature should be enabled
        /// </summary>
        public event EventHandler EnableFeature;

        /// <summary>
        /// Fires when this item’s feature should be disabled
        /// </summary>
        public event EventHandler DisableFeature;

        private MultiDeviceFeatureState multiDeviceFeatureState;
        public MultiDeviceFeatureState MultiDeviceFeatureState
        {
            get => multiDeviceFeatureState;
            // Assigning a state sets the control's Name to the feature's Name, shows its
            // DisplayName and reruns UpdateUi; the value must be non-null because its Feature is
            // read at once.
            set
            {
                multiDeviceFeatureState = value;
                Name = multiDeviceFeatureState.Feature.Name;
                nameLabel.Text = multiDeviceFeatureState.Feature.DisplayName;
                UpdateUi();
            }
        }


        /// <summary>
        /// The designer controls are built first, because the state setter writes to nameLabel and
        /// the other children.
        /// </summary>
        public OscFeatureListItem(MultiDeviceFeatureState multiDeviceFeatureState)
        {
            InitializeComponent();
            MultiDeviceFeatureState = multiDeviceFeatureState;

            UpdateUi();
            // The toggle and the delete icon share one handler, and FireToggleEvent decides from
            // the state which event to raise.
            toggle.Click += FireToggleEvent;
            delete.Click += FireToggleEvent;

            // Look
            BackColor = DraraDex.Grey2;
            marqueeBar.BackColor = DraraDex.Grey2;
            marqueeBar.ForeColor = DraraDex.Blue4;
        }

        /// <summary>
        /// Stops any running marquee, recolors the icon and picks one header action. For example, a
        /// Disabled, non-orphan state that can toggle gets the grey icon, the Toggle_Off image and
        /// an activate tooltip, singular when DeviceCount is 1 and plural for any other count.
        /// </summary>
        private void UpdateUi()
        {
            marqueeBar.Stop(false);
            // Calculate icon color
            var colorFill = MultiDeviceFeatureState.Status == OscFeatureStatus.Disabled ? DraraDex.Grey4 : DraraDex.Blue4;
            // Contrast the feature state with the background
            var colorContrast = DraraDex.Grey10;

            // Feature Label
            nameLabel.ForeColor = colorContrast;
            ForeColor = colorContrast;

            // Icon
            icon.Image = ImageManipulator.Colorize(MultiDeviceFeatureState.Icon, colorFill);

            // Header
            var tooltipMessage = string.Empty;
            var singleDevice = MultiDeviceFeatureState.DeviceCount == 1;
            // Orphans take precedence and show the delete icon even when the state could otherwise
            // be toggled.
            if (MultiDeviceFeatureState.IsOrphan)
            {
                delete.Show();
                delete.Image = ImageManipulator.Colorize(Properties.Resources.Delete_14x17, DraraDex.Grey7);
                tooltipMessage = singleDevice ? Properties.Resources.OpCtrlsTooltipDelete : Properties.Resources.OpCtrlsTooltipDeleteMultiple;
                infoTooltip.SetToolTip(delete, tooltipMessage);
            }
            else if(IsEnabled())
            {
                toggle.Show();

                switch (MultiDeviceFeatureState.Status)
                {
                    case OscFeatureStatus.Enabled:
                        toggle.Image = Properties.Resources.Toggle_On_42x34;
                        tooltipMessage = singleDevice ? Properties.Resources.OpCtrlsTooltipDeactivate : Properties.Resources.OpCtrlsTooltipDeactivateMultiple;
                        break;
                    // Undetermined uses the activate-all text whatever the device count.
                    case OscFeatureStatus.Undetermined:
                        toggle.Image = Properties.Resources.Toggle_Undetermined_42x34;
                        tooltipMessage = Properties.Resources.OpCtrlsTooltipActivateAll;
                        break;
                    case OscFeatureStatus.Disabled:
                        toggle.Image = Properties.Resources.Toggle_Off_42x34;
                        tooltipMessage = singleDevice ? Properties.Resources.OpCtrlsTooltipActivate : Properties.Resources.OpCtrlsTooltipActivateMultiple;
                        break;
                    // Any other status gets the undetermined image and keeps the empty tooltip.
                    default:
                        toggle.Image = Properties.Resources.Toggle_Undetermined_42x34;
                        break;
                }
                infoTooltip.SetToolTip(toggle, tooltipMessage);
            }
            else 
            {
                // States that cannot be toggled get an info icon whose tooltip joins the
                // no-disable text and the firmware upgrade hint with a space.
                infoIcon.Show();
                infoIcon.Image = ImageManipulator.Colorize(Properties.Resources.Info_16x16, DraraDex.Grey7);
                tooltipMessage = (singleDevice ? Properties.Resources.OpCtrlsTooltipNoDisable : Properties.Resources.OpCtrlsTooltipNoDisableMultiple) + " " + Properties.Resources.OpCtrlsUpgradeFirmware;
                infoTooltip.SetToolTip(infoIcon, tooltipMessage);
            }

            SetDescription();
        }

        private bool IsEnabled()
        {
            return MultiDeviceFeatureState.CanToggle();
        }

        /// <summary>
        /// A single item with text goes into the multiline label. Any other shape clears the table,
        /// which also removes that label, and adds one row per item. For example, one item with
        /// empty text and an empty list both end with one row showing the no-description
        /// placeholder.
        /// </summary>
        private void SetDescription()
        {
            var description = MultiDeviceFeatureState.Feature.Description;
            descriptionTable.Show();
            if (description.Count == 1 && !string.IsNullOrEmpty(description.First().Description))
            {
                multilineDescription.Text = description.First().Description;
            }
            else
            {
                descriptionTable.RowCount = 0;
                descriptionTable.Controls.Clear();
                description.ForEach(AddDescriptionItem);
                if (!description.Any())
                {
                    AddDescriptionItem();
                }
            }
        }

        /// <summary>
        /// Each item gets an auto-sized row and is docked to the top; a null item makes the row
        /// show the placeholder text.
        /// </summary>
        private void AddDescriptionItem(FeatureDescriptionItem descriptionItem = null)
        {
            descriptionTable.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            var item = new OscFeatureListItemDescription(descriptionItem);
            descriptionTable.Controls.Add(item);
            item.Dock = DockStyle.Top;
        }

        /// <summary>
        /// Fires an enable or disable event depending on the current status of the feature.
        /// </summary>
        private void FireToggleEvent(object sender, EventArgs args)
        {
            // Clicks are ignored while the state cannot be toggled. Disabled and Undetermined
            // states raise EnableFeature, and an Enabled state raises DisableFeature, after an
            // OK/Cancel confirmation when it is an orphan.
            try
            {
                if (!IsEnabled())
                {
                    return;
                }
                if (MultiDeviceFeatureState.Status != OscFeatureStatus.Enabled)
                {
                    EnableFeature?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    if (MultiDeviceFeatureState.IsOrphan)
                    {
                        var res = MessageBox.Show(Properties.Resources.OpCtrlsDeleteOrphanMessage, 
                            Properties.Resources.OpCtrlsDeleteOrphanCaption, 
                            MessageBoxButtons.OKCancel);
                        // Cancel callback if delete orphan is not confirmed
                        if (res != DialogResult.OK)
                        {
                            return;
                        }
                    }
                    DisableFeature?.Invoke(this, EventArgs.Empty);
                }
                // The marquee starts only after an event was raised, not on an ignored click or a
                // cancelled confirmation.
                marqueeBar.Start();
                // The action is labelled Enabled for any status other than Enabled, and Disabled
                // otherwise.
                Tracker.Instance.TrackEvent("Configured Device Feature", "Action", MultiDeviceFeatureState.Status != OscFeatureStatus.Enabled ? "Enabled" : "Disabled");
            }
            catch(Exception exception)
            {
                // Exceptions from the handlers or the dialog are reported to the tracker and not
                // rethrown into the click handling.
                Tracker.Instance.TrackException(exception, null, null, null);
            }
            
        }
    }
}
