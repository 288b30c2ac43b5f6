using System;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.RoleSettings;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.RoleSettings.UI
{
    /// <summary>
    /// Role settings page: switches the optional security actions on or off and lists the features
    /// they cover. The choice is kept by <see cref="RoleSettingService" /> in the VMS's store and is
    /// saved as soon as it changes; the roles show the actions after the next restart.
    /// </summary>
    internal class RoleSettingsUserControl : UserControl
    {
        private readonly RoleSettingService roleSettingService = new RoleSettingService();
        private readonly CheckBox enableCheckBox = new CheckBox { AutoSize = true, Dock = DockStyle.Top };
        private readonly Label statusLabel = new Label { AutoSize = true, Dock = DockStyle.Top };
        private RoleSettingConfiguration configuration;

        public RoleSettingsUserControl()
        {
            var features = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.None };
            foreach (Feature feature in Features.GetFeatures())
            {
                features.Items.Add(feature.Text);
            }

            Controls.Add(features);
            Controls.Add(new Label { Text = Resources.RoleSettingsFeaturesHeader, AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(0, 12, 0, 4) });
            Controls.Add(statusLabel);
            Controls.Add(enableCheckBox);
            Controls.Add(new Label { Text = Resources.RoleSettingsInfo, AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(0, 0, 0, 8) });
            Controls.Add(new Label { Text = Resources.RoleSettingsNode, AutoSize = true, Dock = DockStyle.Top, Font = new Font(Font.FontFamily, 14f), Padding = new Padding(0, 0, 0, 8) });
            Padding = new Padding(12);

            enableCheckBox.Text = Resources.RoleSettingsEnable;
            try
            {
                configuration = roleSettingService.Load();
                enableCheckBox.Checked = configuration.EnableRoleSettings;
            }
            catch (Exception e)
            {
                enableCheckBox.Enabled = false;
                statusLabel.Text = Resources.RoleSettingsLoadError;
                Tracker.Instance.TrackException(e);
            }
            enableCheckBox.CheckedChanged += OnEnableChanged;
        }

        private void OnEnableChanged(object sender, EventArgs e)
        {
            try
            {
                configuration.EnableRoleSettings = enableCheckBox.Checked;
                roleSettingService.Save(configuration);
                statusLabel.Text = Resources.RoleSettingsRestartRequired;
            }
            catch (Exception ex)
            {
                // The stored value stays as it was, so the box goes back to it.
                configuration.EnableRoleSettings = !enableCheckBox.Checked;
                enableCheckBox.CheckedChanged -= OnEnableChanged;
                enableCheckBox.Checked = configuration.EnableRoleSettings;
                enableCheckBox.CheckedChanged += OnEnableChanged;
                statusLabel.Text = Resources.RoleSettingsSaveError;
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
