/*
 * Shows a check box as a borderless button whose background image switches between on and off
 * pictures, keeping the state in isChecked and raising CheckButtonClicked after each click has
 * toggled it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CameraAssistantExtension.SystemOverview {
    [Localizable(false)]
    internal class CheckBoxStyled : UserControl {
        internal event EventHandler CheckButtonClicked;

        private bool isChecked;
        private Button checkButton;
        private Size defaultSize = new Size(40, 19);

        private IContainer components = null;

        public CheckBoxStyled() {
            InitializeComponent();
        // checkButton only exists after InitializeComponent, and the designer starts it on the
        // on-image, so this call brings the picture in line with the initial unchecked state.
        SetButtonImage(Checked);
    }
    [Description("Size in percent")]
    [Category("Data")]
    public int PercentSize {
            get {
                // Only width counts: a 60-pixel-wide control reports 150 against the 40x19 base,
                // while setting 50 gives 20x9, since 9.5 is truncated.
                return (int) (100 * ((double) Size.Width / defaultSize.Width));
            }
            set {
                Size = new Size(
                (int) (value * 0.01 * defaultSize.Width),
                (int) (value * 0.01 * defaultSize.Height));
            }
        }

        public bool Checked {
            get {
                return isChecked;
            }
            set {
                isChecked = value;
                SetButtonImage(value);
            }
        }

        private void SetButtonImage(bool newState) {
            checkButton.BackgroundImage = newState
                                              ? Properties.Resources.checkBoxOn
                                              : Properties.Resources.checkBoxOff;
        }

        private void CheckButton_Click(object sender, EventArgs e) {
            Checked = !Checked;
            // Raised after toggling, so handlers already see the new Checked value; the sender is
            // the inner button, not this control.
            CheckButtonClicked?.Invoke(sender, e);
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckBoxStyled));
            this.checkButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // checkButton
            this.checkButton.BackgroundImage = global::CameraAssistantExtension.Properties.Resources.checkBoxOn;
            resources.ApplyResources(this.checkButton, "checkButton");
            this.checkButton.FlatAppearance.BorderSize = 0;
            this.checkButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.checkButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.checkButton.Name = "checkButton";
            this.checkButton.UseVisualStyleBackColor = true;
            this.checkButton.Click += new System.EventHandler(this.CheckButton_Click);
            // CheckBoxStyled
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkButton);
            this.Name = "CheckBoxStyled";
            this.ResumeLayout(false);
        }
    }
}
