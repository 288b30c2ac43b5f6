/*
 * Shows a borderless progress window while it runs the given steps one after another on
 * thread-pool threads, displaying each step's description, and closes itself when they end. Its
 * DialogResult is the outcome the caller reads, and it stays Abort unless every step finished
 * without cancellation. A Cancel button appears after 30 seconds and signals the token passed to
 * each step.
 */
namespace Telvonex.EventServer.UpgradeTasks
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows.Forms;

	using global::Telvonex.OptimizerCommon.UI.Util;

	internal class TaskWindow : Form
	{
		private readonly CancellationTokenSource cts = new CancellationTokenSource();
		private System.ComponentModel.IContainer components;

		private Label descriptionLabel;

		private Button cancelButton;

		private global::Telvonex.OptimizerCommon.UI.Controls.MarqueeBar marqueeBar;

		private Panel panel1;

		public TaskWindow(List<ActionDefinition> actionDefinitionList)
		{
			this.InitializeComponent();

			this.marqueeBar.ForeColor = DraraDex.Yellow4;
			this.marqueeBar.Start();

			this.ShowCancelButtonAsync().ContinueWith(a => this.LogTaskError(a));

			this.DialogResult = DialogResult.Abort;
			this.RunActionAsync(actionDefinitionList, cts.Token).ContinueWith(a => this.LogTaskError(a));
		}

		private void LogTaskError(Task task)
		{
			if (task.IsFaulted)
			{
				Trace.WriteLine(task.Exception?.InnerException.Message);
			}
		}

		private async Task RunActionAsync(List<ActionDefinition> actionDefinitionList, CancellationToken ct)
		{
			try
			{
				foreach (ActionDefinition actionDefinition in actionDefinitionList)
				{
					this.descriptionLabel.Text = actionDefinition.Description;
					await Task.Run(() => { actionDefinition.Action.Invoke(ct); });
				}

				// Steps end on cancellation by returning rather than throwing, so this check is
				// what keeps a cancelled run from reporting OK.
				if (!ct.IsCancellationRequested)
				{
					this.DialogResult = DialogResult.OK;
					this.cancelButton.Visible = false;
					this.descriptionLabel.Text = "Done";
					await Task.Delay(TimeSpan.FromMilliseconds(500));
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(
					$"Failed to perform action: {this.descriptionLabel.Text}\n{ex.Message}\n{ex.StackTrace}");
			}
			finally
			{
				// Closing ends Application.Run in Program, which then reads DialogResult.
				this.Close();
			}
		}

		private async Task ShowCancelButtonAsync()
		{
			await Task.Delay(30000);
			// The delay may outlast the form, so the button is only touched while the form exists.
			if (!this.IsDisposed)
			{
				this.cancelButton.Visible = true;
			}
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			this.cts.Cancel();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.components?.Dispose();
				this.cts?.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.descriptionLabel = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.marqueeBar = new global::Telvonex.OptimizerCommon.UI.Controls.MarqueeBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			//
			// descriptionLabel
			//
			this.descriptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
			this.descriptionLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.descriptionLabel.ForeColor = System.Drawing.Color.DimGray;
			this.descriptionLabel.Location = new System.Drawing.Point(17, 34);
			this.descriptionLabel.Name = "descriptionLabel";
			this.descriptionLabel.Size = new System.Drawing.Size(256, 28);
			this.descriptionLabel.TabIndex = 0;
			this.descriptionLabel.Text = "Doing some task...";
			this.descriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// cancelButton
			//
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cancelButton.ForeColor = System.Drawing.Color.DimGray;
			this.cancelButton.Location = new System.Drawing.Point(108, 64);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 25);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Visible = false;
			this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			//
			// marqueeBar
			//
			this.marqueeBar.BackColor = System.Drawing.Color.WhiteSmoke;
			this.marqueeBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.marqueeBar.Location = new System.Drawing.Point(0, 0);
			this.marqueeBar.Margin = new System.Windows.Forms.Padding(0);
			this.marqueeBar.Name = "marqueeBar";
			this.marqueeBar.Size = new System.Drawing.Size(290, 2);
			this.marqueeBar.TabIndex = 2;
			//
			// panel1
			//
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.marqueeBar);
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.Controls.Add(this.descriptionLabel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(2, 2);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(290, 97);
			this.panel1.TabIndex = 3;
			//
			// TaskWindow
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.LightGray;
			this.ClientSize = new System.Drawing.Size(294, 101);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "TaskWindow";
			this.Padding = new System.Windows.Forms.Padding(2);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Task Window";
			this.TopMost = true;
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
