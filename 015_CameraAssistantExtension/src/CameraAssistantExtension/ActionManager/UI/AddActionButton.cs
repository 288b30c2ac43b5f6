/*
 * A clickable "add" control made of an icon and a text label, where a click on either child is
 * passed on through the single ClickButton event. Hovering over either child recolors both
 * children together through UpdateUi. Exceptions thrown by subscribers or by recoloring are caught
 * and sent to Tracker.Instance, so they never reach the WinForms message loop.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.ActionManager.UI
{
    public class AddActionButton : UserControl
    {
        public AddActionButton()
        {
            InitializeComponent();
            addImage.Click += TriggerClick;
            addText.Click += TriggerClick;

            addImage.MouseEnter += (o, e) => UpdateUi(true);
            addText.MouseEnter += (o, e) => UpdateUi(true);
            addImage.MouseLeave += (o, e) => UpdateUi(false);
            addText.MouseLeave += (o, e) => UpdateUi(false);
            // Applies the resting grey straight away, so the icon does not keep the resource
            // image's own colors until the first hover.
            UpdateUi(false);
        }

        public event EventHandler ClickButton;

        private void TriggerClick(object sender, EventArgs e)
        {
            try
            {
                // The sender passed on is the child that was clicked (the PictureBox or the
                // Label), not this control, so handlers must not cast it to AddActionButton.
                ClickButton?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void UpdateUi(bool hover)
        {
            try
            {
                var color = hover ? DraraDex.Blue4 : DraraDex.Grey7;

                // Colorize takes the image that is already shown, so each hover change recolors
                // the previous result rather than the original resource image.
                addImage.Image = ImageManipulator.Colorize(addImage.Image, color);
                addText.ForeColor = hover ? DraraDex.Blue4 : DraraDex.Grey7;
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
                // InitializeComponent never assigns components, so it stays null here and the
                // null-conditional call is required.
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox addImage;
        private System.Windows.Forms.Label addText;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddActionButton));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.addImage = new System.Windows.Forms.PictureBox();
            this.addText = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.addImage)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.addImage, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.addText, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // addImage
            // 
            this.addImage.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.addImage, "addImage");
            this.addImage.Image = global::CameraAssistantExtension.Properties.Resources.AddCircle_24x24;
            this.addImage.Name = "addImage";
            this.addImage.TabStop = false;
            // 
            // addText
            // 
            resources.ApplyResources(this.addText, "addText");
            this.addText.Cursor = System.Windows.Forms.Cursors.Hand;
            this.addText.Name = "addText";
            // 
            // AddActionButton
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "AddActionButton";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.addImage)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
