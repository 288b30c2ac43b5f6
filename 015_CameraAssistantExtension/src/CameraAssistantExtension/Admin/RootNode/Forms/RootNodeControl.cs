/*
 * Builds the root node landing page: an icon, a heading with the product name and current version,
 * a themed intro text, and a vertical list of RootNodePluginItem rows, one per feature node, each
 * with its own icon and description. Text colors come from the shared theme. The operator controls
 * row is added only when the connected server is 2019 R2 or newer.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI;
using CameraAssistantExtension.Properties;
using Tracker = CameraAssistantExtension.Tracker;
using Telvonex.OptimizerCommon.Administration;

namespace CameraAssistantExtension.Admin.RootNode.Forms
{
    public class RootNodeControl : UserControl
    {
        private PictureBox optimizerIcon;
        private Label heading;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label mainText;
        private Panel panel2;
        /// <summary>
        /// Marked not localizable, so the heading keeps this literal in every language, with the
        /// version appended when known.
        /// </summary>
        [Localizable(false)]
        private readonly string headingText = "MineNo";

        private IContainer components = null;

        public RootNodeControl()
        {
            InitializeComponent();
            optimizerIcon.Image = Telvonex.OptimizerCommon.Properties.Resources.Optimizer_32x32;
            // With a known version the heading reads the literal, a space, then the version;
            // without one the missing value is reported to the tracker and the bare literal is
            // shown.
            if (Telvonex.OptimizerCommon.Settings.CurrentVersion != null)
            {
                heading.Text = headingText + " " + Telvonex.OptimizerCommon.Settings.CurrentVersion;
            }
            else
            {
                Tracker.Instance.TrackError("Current Version Unavailable", null);
                heading.Text = headingText;
            }
            // A fresh Theme supplies the foreground color for heading and intro text, the same
            // color RootNodePluginItem applies to its rows.
            var theme = new Theme();
            var c = theme.ForeColor;
            heading.ForeColor = c;
            mainText.Text = Resources.RootNodeTextMain;
            mainText.ForeColor = c;

            // Rows appear top to bottom in the order they are added here.
            flowLayoutPanel1.Controls.Add(new RootNodePluginItem(Resources.RootNodeTextSiteDesignerImport, Resources.Architecture_16x16));
            flowLayoutPanel1.Controls.Add(new RootNodePluginItem(string.Format(Resources.RootNodeTextPassword, Resources.PasswordResetNode), Resources.Lock_16x16));
            flowLayoutPanel1.Controls.Add(new RootNodePluginItem(Resources.RootNodeTextACA, Resources.DeviceAssistant_16x16));
            flowLayoutPanel1.Controls.Add(new RootNodePluginItem(string.Format(Resources.RootNodeTextMetadataControlPanel, Resources.MetadataConfigurationNodeName), Resources.MetadataControlPanel_16x16));
            // The node name is wrapped in brackets here so RootNodePluginItem renders it in bold
            // inside the description.
            flowLayoutPanel1.Controls.Add(new RootNodePluginItem(string.Format(Resources.SecureEntryDescription, "[" + Resources.SecureEntryConfigurationNodeName + "]"), Resources.AudioEdgeSiteIcon));
            // Older servers skip this row, so their list has one fewer entry.
            if (XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2019R2))
            {
                var rpiOperatorControls = new RootNodePluginItem(Resources.RootNodeTextOperatorControls, Resources.OperatorControls_16x16);
                flowLayoutPanel1.Controls.Add(rpiOperatorControls);
            }
            flowLayoutPanel1.Controls.Add(new RootNodePluginItem(Resources.RootNodeTextLpManager, Resources.license_plate));
            flowLayoutPanel1.Controls.Add(new RootNodePluginItem(Resources.RootNodeTextSysOver, Resources.SystemOverview_16x16));
            flowLayoutPanel1.Controls.Add(new RootNodePluginItem(Resources.RootNodeTextSpeaker, Resources.PluginIcon_16x16));

            Dock = DockStyle.Fill;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                components?.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(RootNodeControl));
            this.optimizerIcon = new System.Windows.Forms.PictureBox();
            this.heading = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.mainText = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.optimizerIcon)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // optimizerIcon
            // 
            resources.ApplyResources(this.optimizerIcon, "optimizerIcon");
            this.optimizerIcon.Name = "optimizerIcon";
            this.optimizerIcon.TabStop = false;
            // 
            // heading
            // 
            resources.ApplyResources(this.heading, "heading");
            this.heading.Name = "heading";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.mainText, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.optimizerIcon);
            this.panel1.Controls.Add(this.heading);
            this.panel1.Name = "panel1";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // mainText
            // 
            resources.ApplyResources(this.mainText, "mainText");
            this.mainText.Name = "mainText";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Gainsboro;
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.panel2.Name = "panel2";
            // 
            // RootNodeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "RootNodeControl";
            ((System.ComponentModel.ISupportInitialize)(this.optimizerIcon)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
