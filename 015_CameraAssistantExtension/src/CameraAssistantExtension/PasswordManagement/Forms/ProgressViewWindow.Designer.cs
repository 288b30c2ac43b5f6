namespace CameraAssistantExtension.PasswordManagement.Forms
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using Telvonex.OptimizerCommon.UI;
	using Telvonex.OptimizerCommon.UI.Util;

	internal class ProgressViewWindow : OptimizerForm
	{
		private System.Collections.Generic.IList<ProgressDataItem> progressData;
		private System.Windows.Forms.DataGridView progressDataGrid;
		private System.Windows.Forms.BindingSource progressDataItemBindingSource;
		private System.Windows.Forms.BindingSource progressEventArgsBindingSource;
		private System.Windows.Forms.BindingSource deviceListServiceBindingSource;
		private System.Windows.Forms.CheckBox selectAllCheckBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label countLabel;
		private System.ComponentModel.IContainer components = null;

		public ProgressViewWindow()
		{
			this.InitializeComponent();
			this.selectAllCheckBox.BackColor = DraraDex.Blue5;

			this.Text = Properties.Resources.PasswordResetDeviceDetailsFormTitle;
			this.SetDataGridAppearance();
		}

		public void BindProgressData(IList<ProgressDataItem> progressData)
		{
			this.progressData = progressData;

			SyncBindingSource syncBindingSource = new SyncBindingSource();
			BindingList<ProgressDataItem> bindingList = new BindingList<ProgressDataItem>(
				this.progressData
					.OrderBy(p => p.User)
					.OrderBy(p => !p.IsSupported) // false -> receives priority in the sorting
					.ToList());
			syncBindingSource.DataSource = bindingList;
			this.progressDataGrid.DataSource = syncBindingSource;

			this.progressDataGrid.DataBindingComplete += this.ProgressDataGrid_DataBindingComplete;
			this.progressDataGrid.CellFormatting += this.ProgressDataGrid_CellFormatting;
			this.progressDataGrid.CurrentCellDirtyStateChanged += this.ProgressDataGrid_CurrentCellDirtyStateChanged;

			bindingList.ListChanged += this.BindingList_ListChanged;

			this.UpdateCountLabel();
		}

		private void ProgressDataGrid_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.Reset)
			{
				foreach (DataGridViewRow row in this.progressDataGrid.Rows)
				{
					this.UpdateStatusAndSelectionCell(row.Index, (ProgressDataItem)row.DataBoundItem);
				}
			}
		}

		[System.ComponentModel.Localizable(false)]
		private void BindingList_ListChanged(object sender, ListChangedEventArgs e)
		{
			try
			{
				if (this.InvokeRequired)
				{
					this.BeginInvoke(new ListChangedEventHandler(this.BindingList_ListChanged), sender, e);
					return;
				}

				if (e.PropertyDescriptor != null)
				{
					System.Windows.Forms.BindingSource bindingSource = (System.Windows.Forms.BindingSource)this.progressDataGrid.DataSource;
					ProgressDataItem item = (ProgressDataItem)((BindingList<ProgressDataItem>)bindingSource.DataSource)[e.NewIndex];
					if (e.PropertyDescriptor.Name == "IsSupported"
						|| e.PropertyDescriptor.Name == "ProgressStatus"
						|| e.PropertyDescriptor.Name == "IsSelected"
						|| e.PropertyDescriptor.Name == "Error")
					{
						this.UpdateCountLabel();
						this.UpdateSelectAllCheckBox();
						this.UpdateStatusAndSelectionCell(e.NewIndex, item);
						this.progressDataGrid.InvalidateRow(e.NewIndex);
					}
				}
			}
			catch (Exception error)
			{
				Tracker.Instance.TrackException(error);
			}
		}

		private void ProgressDataGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			try
			{
				if (this.InvokeRequired)
				{
					this.BeginInvoke(new DataGridViewCellFormattingEventHandler(this.ProgressDataGrid_CellFormatting), sender, e);
					return;
				}

				ProgressDataItem item = (ProgressDataItem)this.progressDataGrid.Rows[e.RowIndex].DataBoundItem;
				if (!item.IsSupported)
				{
					this.progressDataGrid.Rows[e.RowIndex].DefaultCellStyle.ForeColor = DraraDex.Grey5;
				}
				else
				{
					this.progressDataGrid.Rows[e.RowIndex].DefaultCellStyle.ForeColor = Color.Empty;
				}

				if (e.ColumnIndex == this.progressDataGrid.Columns["StatusAndSelection"].Index
					&& this.progressDataGrid["StatusAndSelection", e.RowIndex] is System.Windows.Forms.DataGridViewImageCell)
				{
					e.FormattingApplied = true;
					e.Value = this.GetImage(item.ProgressStatus);
				}
				else if (e.ColumnIndex == this.progressDataGrid.Columns["Message"].Index && e.Value == null)
				{
					e.FormattingApplied = true;
					e.Value = this.GetStatusMessage(item);
				}
			}
			catch (Exception error)
			{
				Tracker.Instance.TrackException(error);
			}
		}

		private void ProgressDataGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			try
			{
				if (this.progressDataGrid.IsCurrentCellDirty
					&& this.progressDataGrid.CurrentCell.ColumnIndex == this.progressDataGrid.Columns["StatusAndSelection"].Index)
				{
					this.progressDataGrid.EndEdit();
				}
			}
			catch (Exception error)
			{
				Tracker.Instance.TrackException(error);
			}
		}

		private bool IsSelectable(ProgressDataItem item)
		{
			if (!item.IsSupported)
				return false;

			if (item.ProgressStatus != ProgressStatus.Uninitialized)
				return false;

			return true;
		}

		private void UpdateStatusAndSelectionCell(int rowIndex, ProgressDataItem item)
		{
			bool selectable = this.IsSelectable(item);
			this.progressDataGrid["StatusAndSelection", rowIndex].ReadOnly = !selectable;
			if (selectable)
			{
				this.progressDataGrid["StatusAndSelection", rowIndex] = new System.Windows.Forms.DataGridViewCheckBoxCell();
			}
			else
			{
				this.progressDataGrid["StatusAndSelection", rowIndex] = new System.Windows.Forms.DataGridViewImageCell();
			}
		}

		private void UpdateCountLabel()
		{
			if (this.progressData != null)
			{
				var selectable = this.progressData.Where(p => this.IsSelectable(p)).ToList();
				this.countLabel.Text = string.Format(Properties.Resources.PasswordResetSelectedDeviceCountLabel, selectable.Count(p => p.IsSelected), selectable.Count);
			}
		}

		private void UpdateSelectAllCheckBox()
		{
			List<ProgressDataItem> selectable = this.progressData.Where(p => this.IsSelectable(p)).ToList();

			// if all selectable items are selected
			if (selectable.All(p => p.IsSelected))
			{
				this.selectAllCheckBox.Checked = true;
			}

			// if none the selectable items are selected
			else if (!selectable.Any(p => p.IsSelected))
			{
				this.selectAllCheckBox.Checked = false;
			}
		}

		private string GetStatusMessage(ProgressDataItem item)
		{
			if (!item.IsSupported)
				return item.Info;

			if (item.ProgressStatus == ProgressStatus.Done)
				return Properties.Resources.PasswordResetDeviceDetailsSuccess;

			if (!item.IsSelected)
				return Properties.Resources.PasswordResetDeviceDetailsNotSelected;

			if (item.ProgressStatus == ProgressStatus.Uninitialized)
				return Properties.Resources.PasswordResetDeviceDetailsStatusReady;

			if (item.ProgressStatus == ProgressStatus.Running)
				return Properties.Resources.PasswordResetDeviceDetailsRunning;

			return this.GetFinalStatusMessage(item.Error);
		}

		private string GetFinalStatusMessage(ErrorType error)
		{
			switch (error)
			{
				case ErrorType.ErrorNullDriver:
					return Properties.Resources.PasswordResetDeviceDetailsErrorDeviceTypeNotSupported;

				case ErrorType.ErrorConnection:
					return Properties.Resources.PasswordResetDeviceDetailsErrorConnection;

				case ErrorType.ErrorAccountDevice:
					return Properties.Resources.PasswordResetDeviceDetailsErrorAccountDevice;

				case ErrorType.ErrorAccountMilestone:
					return Properties.Resources.PasswordResetDeviceDetailsErrorAccountXProtect;

				case ErrorType.ErrorCanceled:
					return Properties.Resources.PasswordResetDeviceDetailsErrorCancelled;

				default:
					return string.Empty;
			}
		}

		private Image GetImage(ProgressStatus statusType)
		{
			switch (statusType)
			{
				case ProgressStatus.Done:
					return ImageManipulator.Colorize(Properties.Resources.Check_16x16, DraraDex.Green);

				case ProgressStatus.Error:
					return ImageManipulator.Colorize(Properties.Resources.Warning_16x16, DraraDex.Red);

				case ProgressStatus.Running:
					return ImageManipulator.Colorize(Properties.Resources.Waiting_16x16, DraraDex.Yellow4);

				case ProgressStatus.Uninitialized:
				default:
					return ImageManipulator.Colorize(Properties.Resources.Cancel_16x16, DraraDex.Grey4);
			}
		}

		[System.ComponentModel.Localizable(false)]
		private void SetDataGridAppearance()
		{
			this.progressDataGrid.DefaultCellStyle.ForeColor = Color.Black;
			this.progressDataGrid.DefaultCellStyle.SelectionBackColor = Color.White;
			this.progressDataGrid.GridColor = DraraDex.Grey5;
			this.progressDataGrid.ColumnHeadersDefaultCellStyle.BackColor = DraraDex.Blue5;
			this.progressDataGrid.AutoGenerateColumns = false;
			this.progressDataGrid.ColumnHeadersDefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.progressDataGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;

			int colIndex = 0;

			#region CheckBox + Status Image

			System.Windows.Forms.DataGridViewCheckBoxColumn statusAndSelectionColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			statusAndSelectionColumn.Name = "StatusAndSelection";
			statusAndSelectionColumn.HeaderText = string.Empty;
			statusAndSelectionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			statusAndSelectionColumn.Width = 42;
			statusAndSelectionColumn.DataPropertyName = "IsSelected";
			this.progressDataGrid.Columns.Insert(colIndex++, statusAndSelectionColumn);

			#endregion CheckBox + Status Image

			#region Device + Account + Message Column

			System.Windows.Forms.DataGridViewTextBoxColumn deviceColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			deviceColumn.Name = "Device";
			deviceColumn.HeaderText = Properties.Resources.PasswordResetDeviceDetailsHeaderDevice;
			deviceColumn.DataPropertyName = "Name";
			deviceColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			deviceColumn.Width = 400;
			deviceColumn.ReadOnly = true;
			this.progressDataGrid.Columns.Insert(colIndex++, deviceColumn);

			System.Windows.Forms.DataGridViewTextBoxColumn accountColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			accountColumn.Name = "Account";
			accountColumn.HeaderText = Properties.Resources.PasswordResetDeviceDetailsHeaderAccount;
			accountColumn.DataPropertyName = "User";
			accountColumn.ReadOnly = true;
			this.progressDataGrid.Columns.Insert(colIndex++, accountColumn);

			System.Windows.Forms.DataGridViewTextBoxColumn messageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			messageColumn.Name = "Message";
			messageColumn.HeaderText = Properties.Resources.PasswordResetDeviceDetailsHeaderMessage;
			messageColumn.DataPropertyName = "ErrorMsg";
			messageColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			messageColumn.ReadOnly = true;
			this.progressDataGrid.Columns.Insert(colIndex++, messageColumn);

			#endregion Device + Account + Status Message Column
		}

		private void SelectAllCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			bool doSelect = this.selectAllCheckBox.Checked;
			this.progressData.Where(p => this.IsSelectable(p))
				.ToList()
				.ForEach(p => p.IsSelected = doSelect);
		}

		#region Generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.components?.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressViewWindow));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			this.progressDataGrid = new System.Windows.Forms.DataGridView();
			this.progressEventArgsBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.selectAllCheckBox = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.countLabel = new System.Windows.Forms.Label();
			this.progressDataItemBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.deviceListServiceBindingSource = new System.Windows.Forms.BindingSource(this.components);
			((System.ComponentModel.ISupportInitialize)(this.progressDataGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.progressEventArgsBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.progressDataItemBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.deviceListServiceBindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// progressDataGrid
			// 
			this.progressDataGrid.AllowUserToAddRows = false;
			this.progressDataGrid.AllowUserToDeleteRows = false;
			this.progressDataGrid.AllowUserToResizeRows = false;
			resources.ApplyResources(this.progressDataGrid, "progressDataGrid");
			this.progressDataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.progressDataGrid.BackgroundColor = System.Drawing.Color.White;
			this.progressDataGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			dataGridViewCellStyle1.ForeColor = System.Drawing.Color.White;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.progressDataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.progressDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.progressDataGrid.DefaultCellStyle = dataGridViewCellStyle2;
			this.progressDataGrid.EnableHeadersVisualStyles = false;
			this.progressDataGrid.MultiSelect = false;
			this.progressDataGrid.Name = "progressDataGrid";
			this.progressDataGrid.RowHeadersVisible = false;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle3.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.White;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.Black;
			this.progressDataGrid.RowsDefaultCellStyle = dataGridViewCellStyle3;
			this.progressDataGrid.RowTemplate.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.White;
			this.progressDataGrid.RowTemplate.DefaultCellStyle.SelectionForeColor = System.Drawing.Color.Black;
			this.progressDataGrid.RowTemplate.Height = 30;
			this.progressDataGrid.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// selectAllCheckBox
			// 
			this.selectAllCheckBox.BackColor = System.Drawing.Color.DimGray;
			this.selectAllCheckBox.Checked = true;
			this.selectAllCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.selectAllCheckBox, "selectAllCheckBox");
			this.selectAllCheckBox.Name = "selectAllCheckBox";
			this.selectAllCheckBox.UseVisualStyleBackColor = false;
			this.selectAllCheckBox.CheckedChanged += new System.EventHandler(this.SelectAllCheckBox_CheckedChanged);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// countLabel
			// 
			resources.ApplyResources(this.countLabel, "countLabel");
			this.countLabel.Name = "countLabel";
			// 
			// progressDataItemBindingSource
			// 
			this.progressDataItemBindingSource.DataSource = typeof(CameraAssistantExtension.PasswordManagement.ProgressDataItem);
			// 
			// deviceListServiceBindingSource
			// 
			this.deviceListServiceBindingSource.DataSource = typeof(CameraAssistantExtension.PasswordManagement.DeviceListManager);
			// 
			// ProgressViewWindow
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ControlBox = false;
			this.Controls.Add(this.countLabel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.selectAllCheckBox);
			this.Controls.Add(this.progressDataGrid);
			this.MinimizeBox = false;
			this.Name = "ProgressViewWindow";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.progressDataGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.progressEventArgsBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.progressDataItemBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.deviceListServiceBindingSource)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion Generated code
	}
}
