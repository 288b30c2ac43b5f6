/*
 * A title that shows as a label and turns into a text box for editing when the label or the pencil
 * icon is clicked, but only while AllowEdit is true. Editing ends on Return or when the text box
 * loses focus, and the label then takes the text box's text. The text box holds the value: Title
 * reads from it, and TextChanged fires on each typed change. Setting Title turns the
 * doTriggerTextChanged flag off, so changes made in code raise no event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.ActionManager.UI
{
    public class EditableTitle : UserControl
    {
        private bool allowEdit;
        /// <summary>
        /// This hides the inherited Control.TextChanged, so subscribers that use an EditableTitle
        /// reference receive only edits made in the text box, with this control as the sender.
        /// </summary>
        public event EventHandler TextChanged;

        public string Title
        {
            get => textBox.Text;
            set
            {
                // Turned off so that the textBox.Text assignment below does not raise TextChanged
                // for a value set in code. The flag is turned back on after the mode switch.
                doTriggerTextChanged = false;
                label.Text = value;
                textBox.Text = value;
                ToggleEditMode(false);
                doTriggerTextChanged = true;
            }
        }

        public bool AllowEdit
        {
            get => allowEdit;
            set
            {
                allowEdit = value;
                // Darker grey when editing is allowed and lighter grey when it is not, so the
                // label shows whether it can be clicked.
                label.ForeColor = allowEdit ? DraraDex.Grey9 : DraraDex.Grey6;
                editIcon.Visible = allowEdit;
            }
        }

        public EditableTitle()
        {
            InitializeComponent();
            // Starts in display mode: the label and icon are visible and the text box is hidden.
            ToggleEditMode(false);

            label.Click += Label_Click;
            editIcon.Click += Label_Click;
            editIcon.MouseEnter += (o, e) => ColorizeIcon(true);
            editIcon.MouseLeave += (o, e) => ColorizeIcon(false);
            ColorizeIcon(false);


            textBox.BorderStyle = BorderStyle.FixedSingle;
            textBox.KeyDown += TextBox_KeyDown;
            textBox.TextChanged += TextBox_TextChanged;
            // Losing focus commits the edit the same way Return does, so clicking elsewhere keeps
            // the typed text.
            textBox.LostFocus += (o, e) =>
            {
                try
                {
                    ToggleEditMode(false);
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            };
        }

        /// <summary>
        /// Leaving edit mode copies the text box into the label. Entering edit mode copies nothing,
        /// so the text box keeps its last value, and an empty text box leaves an empty label.
        /// </summary>
        public void ToggleEditMode(bool on)
        {
            if (!on)
            {
                label.Text = textBox.Text;
            }

            textBox.Visible = on;
            label.Visible = !on;
            editIcon.Visible = !on;
        }

        private void ColorizeIcon(bool hover)
        {
            var color = hover ? DraraDex.Blue4 : DraraDex.Grey5;
            // Recolors the image already shown, so each call builds on the previous colorized
            // image.
            editIcon.Image = ImageManipulator.Colorize(editIcon.Image, color);
        }

        private bool doTriggerTextChanged = true;
        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (doTriggerTextChanged)
                {
                    TextChanged?.Invoke(this, e);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Return is handled here. Every other key, Escape included, reaches the text
                // box as normal input.
                if (e.KeyCode == Keys.Return)
                {
                    ToggleEditMode(false);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void Label_Click(object sender, EventArgs e)
        {
            try
            {
                // Clicks are ignored while AllowEdit is false, so a read-only title never shows
                // the text box.
                if (AllowEdit)
                {
                    ToggleEditMode(true);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        #region Auto-gen
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.PictureBox editIcon;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditableTitle));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.textBox = new System.Windows.Forms.TextBox();
            this.editIcon = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.editIcon)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.textBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.editIcon, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // textBox
            // 
            this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutPanel1.SetColumnSpan(this.textBox, 2);
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            // 
            // editIcon
            // 
            resources.ApplyResources(this.editIcon, "editIcon");
            this.editIcon.Image = global::CameraAssistantExtension.Properties.Resources.Edit_18x18;
            this.editIcon.Name = "editIcon";
            this.editIcon.TabStop = false;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.label);
            this.panel1.Name = "panel1";
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            this.label.UseMnemonic = false;
            // 
            // EditableTitle
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "EditableTitle";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.editIcon)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
