/*
 * Shows an account picture and a link label, and lets the host report the sign-in state through
 * SetText. Clicking either the picture or the label opens one context menu with a sign-in item and
 * a learn-more item. The isLoggedIn flag links the two halves: SetText writes it, and ShowMenu
 * reads it to decide whether sign-in is offered. The sign-in item raises AccountLinkClicked for
 * the host to handle. The learn-more item opens the online user guide.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CameraAssistantExtension.SystemOverview.SiteController.UI
{
    public class AccountControl : UserControl
    {
        private PictureBox accountPictureBox;
        private LinkLabel accountLinkLabel;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem signInToolStripMenuItem;
        private ToolStripMenuItem learnMoreToolStripMenuItem;
        private FlowLayoutPanel flowLayoutPanel1;
        private readonly ToolTip signedInUserTooltip = new ToolTip();
        /// <summary>
        /// Starts false, so the label stays hidden until the host calls SetText with isSignedIn
        /// true.
        /// </summary>
        private bool isLoggedIn = false;
        private System.ComponentModel.IContainer components = null;

        public AccountControl()
        {
            InitializeComponent();
            // Colors are applied after InitializeComponent because the controls do not exist
            // before it runs.
            accountLinkLabel.LinkColor = DraraDex.Blue4;
            ImageManipulator.Colorize(accountPictureBox.Image, DraraDex.Grey7);
            accountLinkLabel.Visible = isLoggedIn || DesignMode;
        }

        /// <summary>
        /// Raised from the sign-in menu item, not from the link label; clicking the label only
        /// opens the menu.
        /// </summary>
        public event EventHandler AccountLinkClicked;

        /// <summary>
        /// The picture box tooltip is set in both branches, so signed-out users still see
        /// toolTipText on the picture. The label tooltip changes only while the label is visible.
        /// </summary>
        public void SetText(string text, string toolTipText, bool isSignedIn)
        {
            isLoggedIn = isSignedIn;
            if (isLoggedIn || DesignMode)
            {
                accountLinkLabel.Visible = true;
                accountLinkLabel.Text = text;
                // Underlined only for a real sign-in; in design mode without a sign-in, the text
                // is shown plain.
                accountLinkLabel.LinkBehavior = isLoggedIn ? System.Windows.Forms.LinkBehavior.AlwaysUnderline : System.Windows.Forms.LinkBehavior.NeverUnderline;

                signedInUserTooltip.SetToolTip(accountLinkLabel, toolTipText);
                signedInUserTooltip.SetToolTip(accountPictureBox, toolTipText);
            }
            else
            {
                accountLinkLabel.Visible = false;
                signedInUserTooltip.SetToolTip(accountPictureBox, toolTipText);
            }
        }

        /// <summary>
        /// Once signed in, the sign-in item is disabled; it is enabled again while the user is
        /// signed out.
        /// </summary>
        private void ShowMenu()
        {
            // The text is reset to the SignIn resource only on the signed-out path, so a signed-in
            // user sees the item disabled with whatever text it last had.
            if (isLoggedIn)
            {
                signInToolStripMenuItem.Enabled = false;
            }
            else
            {
                signInToolStripMenuItem.Enabled = true;
                signInToolStripMenuItem.Text = Properties.Resources.SignIn;
            }
            // The point is relative to the picture box: for a 24x24 box it is (24, 27), 3 px below
            // the bottom-right corner. BelowLeft makes the menu grow leftward from there, so it
            // lines up under the picture.
            contextMenuStrip.Show(accountPictureBox, new Point(accountPictureBox.Width, accountPictureBox.Height + 3), ToolStripDropDownDirection.BelowLeft);
        }

        private void AccountPictureBox_Click(object sender, EventArgs e)
        {
            ShowMenu();
        }

        private void AccountLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowMenu();
        }

        private void SignInToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Exceptions from subscribers are reported to the tracker and swallowed, so they
                // do not escape the menu click.
                AccountLinkClicked?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void LearnMoreToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The event is tracked before the page opens, so it is recorded even if opening
                // the page throws.
                Tracker.Instance.TrackEvent("Open User manual");
                OptimizerUserGuide.OpenOnlinePage(OptimizerUserGuide.SectionAboutAdmx);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                // The tooltip is created in a field initializer and never added to components, so
                // it must be disposed here separately.
                signedInUserTooltip?.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountControl));
            accountPictureBox = new PictureBox();
            accountLinkLabel = new LinkLabel();
            contextMenuStrip = new ContextMenuStrip(components);
            signInToolStripMenuItem = new ToolStripMenuItem();
            learnMoreToolStripMenuItem = new ToolStripMenuItem();
            flowLayoutPanel1 = new FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)accountPictureBox).BeginInit();
            contextMenuStrip.SuspendLayout();
            flowLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // accountPictureBox
            // 
            resources.ApplyResources(accountPictureBox, "accountPictureBox");
            accountPictureBox.Image = Properties.Resources.SolmeBexLogin;
            accountPictureBox.Name = "accountPictureBox";
            accountPictureBox.TabStop = false;
            accountPictureBox.Click += new EventHandler(AccountPictureBox_Click);
            // 
            // accountLinkLabel
            // 
            accountLinkLabel.ActiveLinkColor = Color.LightGray;
            resources.ApplyResources(accountLinkLabel, "accountLinkLabel");
            accountLinkLabel.Name = "accountLinkLabel";
            accountLinkLabel.TabStop = true;
            accountLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(AccountLinkLabel_LinkClicked);
            // 
            // contextMenuStrip
            // 
            contextMenuStrip.Items.AddRange(new ToolStripItem[] { signInToolStripMenuItem, learnMoreToolStripMenuItem });
            contextMenuStrip.Name = "contextMenuStrip";
            contextMenuStrip.ShowImageMargin = false;
            resources.ApplyResources(contextMenuStrip, "contextMenuStrip");
            // 
            // signInToolStripMenuItem
            // 
            signInToolStripMenuItem.Image = Properties.Resources.TelvonexConnect;
            signInToolStripMenuItem.Name = "signInToolStripMenuItem";
            resources.ApplyResources(signInToolStripMenuItem, "signInToolStripMenuItem");
            signInToolStripMenuItem.Click += new EventHandler(SignInToolStripMenuItem_Click);
            // 
            // learnMoreToolStripMenuItem
            // 
            learnMoreToolStripMenuItem.Name = "learnMoreToolStripMenuItem";
            resources.ApplyResources(learnMoreToolStripMenuItem, "learnMoreToolStripMenuItem");
            learnMoreToolStripMenuItem.Click += new EventHandler(LearnMoreToolStripMenuItem_Click);
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
            flowLayoutPanel1.Controls.Add(accountPictureBox);
            flowLayoutPanel1.Controls.Add(accountLinkLabel);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // AccountControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(flowLayoutPanel1);
            Name = "AccountControl";
            ((System.ComponentModel.ISupportInitialize)accountPictureBox).EndInit();
            contextMenuStrip.ResumeLayout(false);
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
