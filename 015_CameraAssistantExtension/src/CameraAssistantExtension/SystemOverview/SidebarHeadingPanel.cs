/*
 * Lays out the designer part of a sidebar heading panel. A top border strip sits above an outer
 * two-row table, which puts the title label over an inner table. Code elsewhere in this partial
 * class fills that inner table with rows or a single control.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CameraAssistantExtension.SystemOverview;
using CameraAssistantExtension.SystemOverview.Private;

namespace CameraAssistantExtension.SystemOverview
{
    partial class SidebarHeadingPanel : UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SidebarHeadingPanel));
            this.labelPanelTitle = new System.Windows.Forms.Label();
            this.panelBorderTop = new System.Windows.Forms.Panel();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPanelTitle
            // 
            resources.ApplyResources(this.labelPanelTitle, "labelPanelTitle");
            this.labelPanelTitle.Name = "labelPanelTitle";
            // 
            // panelBorderTop
            // 
            resources.ApplyResources(this.panelBorderTop, "panelBorderTop");
            this.panelBorderTop.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelBorderTop.Name = "panelBorderTop";
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.labelPanelTitle, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // SidebarHeadingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.panelBorderTop);
            this.Name = "SidebarHeadingPanel";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private Label labelPanelTitle;
        private Panel panelBorderTop;
        /// <summary>
        /// Inner table that receives the rows and controls added at runtime. Clearing it empties
        /// the panel's content but leaves the title.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel;
        /// <summary>
        /// Outer table: row 0 holds the title, row 1 holds the content table.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel1;
    }
}
