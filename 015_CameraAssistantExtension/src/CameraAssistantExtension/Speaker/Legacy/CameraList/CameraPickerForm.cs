/*
 * Modal dialog that wraps an ItemPickerUserControl limited to cameras with multiple selection. On
 * load it initialises the picker and fetches items asynchronously, and the callback hands them in
 * as the choices. When the form closes, the picker's selection is copied into CamerasSelected, and
 * the caller reads it after checking for DialogResult.OK.
 */
using Telvonex.OptimizerCommon.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.UI;

namespace CameraAssistantExtension.Speaker.Legacy.CameraList
{
    internal class CameraPickerForm : OptimizerForm
    {
        private ItemPickerUserControl itemPickerUserControl;
        private Button AcceptButton;
        private Button CancelButton;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private IContainer components = null;

        public CameraPickerForm()
        {
            InitializeComponent();

            // Restricts the picker to the camera kind and locks the kind, category and server
            // choices.
            itemPickerUserControl.KindFilter = new List<Guid> { Kind.Camera };
            itemPickerUserControl.SingleSelect = false;
            itemPickerUserControl.KindUserSelectable = false;
            itemPickerUserControl.CategoryUserSelectable = false;
            itemPickerUserControl.ServerTabVisible = false;
            this.FormClosing += CameraPickerForm_FormClosing;
        }

        /// <summary>
        /// Stays null until the form has closed.
        /// </summary>
        public List<Item> CamerasSelected { get; private set; }

        /// <summary>
        /// Callback for GetItemsAsync; callerref is the form passed in OnLoad and is not used.
        /// </summary>
        private void AsyncItemsHandler(List<Item> list, object callerref)
        {
            itemPickerUserControl.ItemsToSelectFrom = list;
        }

        private void CameraPickerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Captured on every close, including Cancel and the window close box.
            this.CamerasSelected = itemPickerUserControl.ItemsSelected;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            itemPickerUserControl.Init();
            Configuration.Instance.GetItemsAsync(AsyncItemsHandler, this, null);
        }

        /// <summary>
        /// Both buttons only close the form; the DialogResult set on each button decides the
        /// outcome.
        /// </summary>
        private void Button_click(object sender, EventArgs e) => this.Close();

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CameraPickerForm));
            this.itemPickerUserControl = new ItemPickerUserControl();
            this.AcceptButton = new Button();
            this.CancelButton = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // itemPickerUserControl
            // 
            resources.ApplyResources(this.itemPickerUserControl, "itemPickerUserControl");
            this.itemPickerUserControl.BackColor = SystemColors.Control;
            this.itemPickerUserControl.CategoryUserSelectable = false;
            this.itemPickerUserControl.GroupTabVisible = true;
            this.itemPickerUserControl.ItemsSelected = (List<Item>)resources.GetObject("itemPickerUserControl.ItemsSelected");
            this.itemPickerUserControl.KindSelected = new Guid("00000000-0000-0000-0000-000000000000");
            this.itemPickerUserControl.KindUserSelectable = false;
            this.itemPickerUserControl.Name = "itemPickerUserControl";
            this.itemPickerUserControl.ServerTabVisible = false;
            this.itemPickerUserControl.ShowDisabledItems = false;
            this.itemPickerUserControl.SingleSelect = false;
            // 
            // AcceptButton
            // 
            resources.ApplyResources(this.AcceptButton, "AcceptButton");
            this.AcceptButton.DialogResult = DialogResult.OK;
            this.AcceptButton.Name = "AcceptButton";
            this.AcceptButton.UseVisualStyleBackColor = true;
            this.AcceptButton.Click += new EventHandler(this.Button_click);
            // 
            // CancelButton
            // 
            resources.ApplyResources(this.CancelButton, "CancelButton");
            this.CancelButton.DialogResult = DialogResult.Cancel;
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new EventHandler(this.Button_click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.itemPickerUserControl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.AcceptButton, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.CancelButton, 2, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // CameraPickerForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CameraPickerForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Load += new EventHandler(this.OnLoad);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
