using Telvonex.WebBrowser.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.UI.Elements;


namespace Telvonex.WebBrowser.Chromium.Private
{
	internal class AuthenticationBar : UserControl, ISupportTheme
	{
		private IContainer components;
		private Label messageLabel;
		private TextBox userNameTextBox;
		private TextBox passwordTextBox;
		private Button okButton;
		private PictureBox cancelButton;
		private BorderPanel borderPanel;
		private Panel panel;

		public event EventHandler OnCancel;
		public event EventHandler OnClose;

		public AuthenticationBar(string resource)
		{
			InitializeComponent();
			messageLabel.Text = string.Format(string.Format(Resources.CredentialsNeededFor, resource));
		}

		public string UserName { get { return userNameTextBox.Text; } }
		public string Password { get { return passwordTextBox.Text; } }

		public void ApplyTheme(Theme theme)
		{
			panel.BackColor = theme.BackColor;
			panel.ForeColor = theme.ForeColor;
			messageLabel.ForeColor = theme.ForeColor;
			okButton.BackColor = DraraDex.Blue4;
			okButton.ForeColor = Color.White;
			borderPanel.BackColor = theme.BorderColor;
			cancelButton.Image = ImageManipulator.Colorize(cancelButton.Image, theme.ForeColor);
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			OnClose?.Invoke(this, EventArgs.Empty);
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			OnCancel?.Invoke(this, EventArgs.Empty);
		}

		private void PasswordTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
			}
		}

		private void PasswordTextBox_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				okButton.PerformClick();
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthenticationBar));
			this.messageLabel = new System.Windows.Forms.Label();
			this.userNameTextBox = new System.Windows.Forms.TextBox();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.PictureBox();
			this.borderPanel = new Telvonex.OptimizerCommon.UI.Elements.BorderPanel();
			this.panel = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// messageLabel
			// 
			resources.ApplyResources(this.messageLabel, "messageLabel");
			this.messageLabel.BackColor = System.Drawing.Color.Transparent;
			this.messageLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.messageLabel.ForeColor = System.Drawing.Color.White;
			this.messageLabel.Name = "messageLabel";
			// 
			// userNameTextBox
			// 
			resources.ApplyResources(this.userNameTextBox, "userNameTextBox");
			this.userNameTextBox.ForeColor = System.Drawing.Color.DimGray;
			this.userNameTextBox.Name = "userNameTextBox";
			// 
			// passwordTextBox
			// 
			resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
			this.passwordTextBox.ForeColor = System.Drawing.Color.DimGray;
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.UseSystemPasswordChar = true;
			this.passwordTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PasswordTextBox_KeyDown);
			this.passwordTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PasswordTextBox_KeyUp);
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.SystemColors.Highlight;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.ForeColor = System.Drawing.Color.White;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = false;
			this.okButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.Image = global::Telvonex.WebBrowser.Properties.Resources.Close_16x16;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabStop = false;
			this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// borderPanel
			// 
			this.borderPanel.BackColor = System.Drawing.Color.LightGray;
			resources.ApplyResources(this.borderPanel, "borderPanel");
			this.borderPanel.Name = "borderPanel";
			// 
			// panel
			// 
			this.panel.Controls.Add(this.cancelButton);
			this.panel.Controls.Add(this.userNameTextBox);
			this.panel.Controls.Add(this.passwordTextBox);
			this.panel.Controls.Add(this.okButton);
			this.panel.Controls.Add(this.messageLabel);
			resources.ApplyResources(this.panel, "panel");
			this.panel.Name = "panel";
			// 
			// AuthenticationBar
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.Controls.Add(this.panel);
			this.Controls.Add(this.borderPanel);
			this.Name = "AuthenticationBar";
			((System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
			this.panel.ResumeLayout(false);
			this.panel.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
