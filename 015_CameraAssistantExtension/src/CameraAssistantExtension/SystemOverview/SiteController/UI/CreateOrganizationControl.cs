/*
 * Collects an organization name and a data-collection choice from the user. The create button
 * copies both into the public properties and raises CreateOrganizationHandler, and the control
 * then hides itself. Handlers therefore read OrganizationName and DataCollectionEnabled from the
 * sender. The back button raises GoBackEvent and hides the control without touching those
 * properties.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Common.Util;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CameraAssistantExtension.SystemOverview.SiteController.UI
{
    public class CreateOrganizationControl : UserControl
    {
        private TextBox organizationName;
        private Button createOrganizationButton;
        private Button backButton;
        private Label label2;
        private Label label1;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel3;
        private Label label3;
        /// <summary>
        /// Checked is set to true in InitializeComponent, so data collection is on unless the user
        /// clears the box.
        /// </summary>
        private CheckBoxStyled cbDataCollection;
        private System.ComponentModel.IContainer components = null;

        public CreateOrganizationControl()
        {
            InitializeComponent();

            SetForegroundColors(DraraDex.Grey7);

            createOrganizationButton.BackColor = DraraDex.Blue4;
            createOrganizationButton.ForeColor = Color.White;
        }

        public event EventHandler CreateOrganizationHandler;

        public event EventHandler GoBackEvent;

        /// <summary>
        /// Written only by the create click; it is never copied back into the text box.
        /// </summary>
        public string OrganizationName { get; set; }

        public bool DataCollectionEnabled { get; set; }

        private void SetForegroundColors(Color color)
        {
            label1.ForeColor = color;
            label2.ForeColor = color;
            label3.ForeColor = color;
            organizationName.ForeColor = color;
            backButton.ForeColor = color;
            createOrganizationButton.ForeColor = color;
        }


        private void CreateOrganizationButton_Click(object sender, EventArgs e)
        {
            try
            {
                // With an empty name, nothing happens and the control stays visible. Only Length
                // is checked, so a name made of spaces passes.
                if (organizationName.Text.Length > 0)
                {
                    // Both properties are assigned before the event fires, so handlers see the
                    // current values.
                    DataCollectionEnabled = cbDataCollection.Checked;
                    Tracker.Instance.TrackEvent("Create organization", "Data Collection", DataCollectionEnabled.ToString());
                    OrganizationName = organizationName.Text;
                    CreateOrganizationHandler?.Invoke(this, EventArgs.Empty);
                    // Hide runs after the handlers; if one throws, the exception is tracked and
                    // the control stays visible.
                    Hide();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            // The text box and checkbox are not reset, so showing the control again keeps the
            // earlier input.
            GoBackEvent?.Invoke(this, EventArgs.Empty);
            Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateOrganizationControl));
            organizationName = new TextBox();
            createOrganizationButton = new Button();
            backButton = new Button();
            label2 = new Label();
            label1 = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            cbDataCollection = new CheckBoxStyled();
            tableLayoutPanel3 = new TableLayoutPanel();
            label3 = new Label();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            SuspendLayout();
            // 
            // organizationName
            // 
            resources.ApplyResources(organizationName, "organizationName");
            organizationName.Name = "organizationName";
            // 
            // createOrganizationButton
            // 
            createOrganizationButton.BackColor = SystemColors.ActiveCaption;
            createOrganizationButton.FlatAppearance.BorderColor = SystemColors.ActiveBorder;
            resources.ApplyResources(createOrganizationButton, "createOrganizationButton");
            createOrganizationButton.Name = "createOrganizationButton";
            createOrganizationButton.UseVisualStyleBackColor = false;
            createOrganizationButton.Click += new EventHandler(CreateOrganizationButton_Click);
            // 
            // backButton
            // 
            resources.ApplyResources(backButton, "backButton");
            backButton.FlatAppearance.BorderColor = SystemColors.ActiveBorder;
            backButton.Name = "backButton";
            backButton.UseVisualStyleBackColor = true;
            backButton.Click += new EventHandler(BackButton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(label1, 0, 0);
            tableLayoutPanel1.Controls.Add(organizationName, 0, 2);
            tableLayoutPanel1.Controls.Add(label2, 0, 1);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 3);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(cbDataCollection, 0, 0);
            tableLayoutPanel2.Controls.Add(tableLayoutPanel3, 1, 1);
            tableLayoutPanel2.Controls.Add(label3, 1, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // cbDataCollection
            // 
            resources.ApplyResources(cbDataCollection, "cbDataCollection");
            cbDataCollection.Checked = true;
            cbDataCollection.Name = "cbDataCollection";
            cbDataCollection.PercentSize = 75;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(createOrganizationButton, 1, 0);
            tableLayoutPanel3.Controls.Add(backButton, 0, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // CreateOrganizationControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "CreateOrganizationControl";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
