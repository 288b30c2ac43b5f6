namespace CameraAssistantExtension.OperatorControls.UI
{
    partial class AddFeatureButton
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddFeatureButton));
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
            this.addImage.Image = global::CameraAssistantExtension.Properties.Resources.Feature_Add_32x32;
            this.addImage.Name = "addImage";
            this.addImage.TabStop = false;
            // 
            // addText
            // 
            resources.ApplyResources(this.addText, "addText");
            this.addText.Cursor = System.Windows.Forms.Cursors.Hand;
            this.addText.Name = "addText";
            // 
            // AddFeatureButton
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "AddFeatureButton";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.addImage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox addImage;
        private System.Windows.Forms.Label addText;
    }
}
