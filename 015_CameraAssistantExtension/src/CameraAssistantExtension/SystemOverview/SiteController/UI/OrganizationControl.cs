namespace CameraAssistantExtension.SystemOverview.SiteController.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    using Telvonex.OptimizerCommon.UI.Util;

    using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.OrganizationV3;

    /// <summary>
    /// UI control for choosing a organization to provision the site controller to.
    /// </summary>
    internal partial class OrganizationControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrganizationControl" /> class.
        /// </summary>
        public OrganizationControl()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent so these colours replace the resource-applied ones.
            this.SetForegroundColors(DraraDex.Grey7);
            // Must follow SetForegroundColors, which also sets the button's fore colour, or the
            // White below would be overwritten.
            this.continueButton.BackColor = DraraDex.Blue4;
            this.continueButton.ForeColor = Color.White;
            this.createOrgLinkLabel.LinkColor = DraraDex.Blue4;
        }

        /// <summary>
        /// Occurs when [continue event].
        /// </summary>
        public event EventHandler ContinueEvent;

        /// <summary>
        /// Occurs when [create organization event].
        /// </summary>
        public event EventHandler CreateOrganizationEvent;

        /// <summary>
        /// Gets or sets the selected organization identifier.
        /// </summary>
        /// <value>
        /// The selected organization identifier.
        /// </value>
        public string SelectedOrganizationId { get; set; }

        /// <summary>
        /// Gets or sets the name of the selected organization.
        /// </summary>
        /// <value>
        /// The name of the selected organization.
        /// </value>
        public string SelectedOrganizationName { get; set; }

        /// <summary>
        /// Sets the organizations.
        /// </summary>
        /// <param name="organizations">The organizations.</param>
        [Localizable(false)]
        public void SetOrganizations(IList<Item> organizations)
        {
            // ValueMember and DisplayMember are set before DataSource so binding starts with them.
            // Items must expose Id and Name properties.
            this.organizationComboBox.ValueMember = "Id";
            this.organizationComboBox.DisplayMember = "Name";
            this.organizationComboBox.DataSource = organizations;

            // An empty list leaves nothing to choose, so Continue is disabled.
            if (!organizations.Any())
            {
                this.continueButton.Enabled = false;
            }
        }

        private void SetForegroundColors(Color color)
        {
            this.label2.ForeColor = color;
            this.label3.ForeColor = color;
            this.continueButton.ForeColor = color;
            this.organizationComboBox.ForeColor = color;
        }

        private void ContinueButton_Click(object sender, EventArgs e)
        {
            // With no items the click does nothing, so no event is raised and the control stays
            // visible.
            if (this.organizationComboBox?.Items?.Count > 0)
            {
                Tracker.Instance.TrackEvent("Site controller provisioning", "Organizations", this.organizationComboBox.Items.Count);
                // SelectedValue is the bound Id; Text is the shown Name, since the list is
                // drop-down-only.
                this.SelectedOrganizationId = this.organizationComboBox.SelectedValue.ToString();
                this.SelectedOrganizationName = this.organizationComboBox.Text;

                this.ContinueEvent?.Invoke(this, EventArgs.Empty);
                // Handlers run before the control hides and can read the selection synchronously.
                this.Hide();
            }
        }

        private void LinkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Creating an organization is left entirely to subscribers.
            this.CreateOrganizationEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
