namespace CameraAssistantExtension.Speaker.AudioEdge.Forms
{
    partial class AudioEdgeTreeViewControl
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AudioEdgeTreeViewControl));
            imageList1 = new System.Windows.Forms.ImageList(components);
            containerPanel = new System.Windows.Forms.Panel();
            speakersTreeView = new System.Windows.Forms.TreeView();
            containerPanel.SuspendLayout();
            SuspendLayout();
            // 
            // imageList1
            // 
            imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(imageList1, "imageList1");
            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // containerPanel
            // 
            containerPanel.Controls.Add(speakersTreeView);
            resources.ApplyResources(containerPanel, "containerPanel");
            containerPanel.Name = "containerPanel";
            // 
            // speakersTreeView
            // 
            speakersTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(speakersTreeView, "speakersTreeView");
            speakersTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            speakersTreeView.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            speakersTreeView.HideSelection = false;
            speakersTreeView.ItemHeight = 20;
            speakersTreeView.Name = "speakersTreeView";
            speakersTreeView.ShowNodeToolTips = true;
            speakersTreeView.DrawNode += AudioEdgeTreeView_DrawNode;
            speakersTreeView.AfterSelect += AudioEdgeTreeView_AfterSelect;
            // 
            // AudioEdgeTreeViewControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Window;
            Controls.Add(containerPanel);
            Name = "AudioEdgeTreeViewControl";
            containerPanel.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
