/*
 * One row of the root page: a theme-colored icon beside a borderless rich text box whose first
 * bracketed phrase is shown in bold and whose height follows its content.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;

namespace CameraAssistantExtension.Admin.RootNode.Forms
{
    public class RootNodePluginItem : UserControl
    {
        private TableLayoutPanel tableLayoutPanel1;
        private RichTextBox richTextBox;
        private PictureBox icon;
        IContainer components = null;
        public RootNodePluginItem(String text, Image image)
        {
            InitializeComponent();
            var theme = new Theme();
            var c = theme.ForeColor;
            icon.Image = ImageManipulator.Colorize(image, c);
            richTextBox.ForeColor = c;
            richTextBox.Clear();
            // Example: "Open [Users] to edit" gives groups "Open ", "Users" and " to edit"; the
            // brackets are dropped and the middle part is bolded. Text without a bracket pair, or
            // with bracketed matches on several lines, falls to the plain branch.
            var result = Regex.Matches(text, @"([^\[]*?)\[([^\]]*?)\](.*)");
            if (result.Count == 1 && result[0].Groups.Count == 4) // Pattern successful
            {
                var groups = result[0].Groups;
                var font = richTextBox.Font;
                richTextBox.SelectedText = groups[1].Value;
                // Setting the font on an empty selection makes the next inserted text use it, so
                // bold applies only to the bracketed part before the font reverts.
                richTextBox.SelectionFont = new Font(font, FontStyle.Bold);
                richTextBox.SelectedText = groups[2].Value;
                richTextBox.SelectionFont = font;
                // Appends whatever follows the match, such as later lines that the single-line
                // group 3 did not capture.
                richTextBox.SelectedText = groups[3].Value + text.Substring(result[0].Index + result[0].Length);
                richTextBox.ReadOnly = true;
            }
            else
                richTextBox.SelectedText = text;
        }

        private void RichTextBox_ContentsResized(object sender, ContentsResizedEventArgs e)
        {
            var richTextBox = (RichTextBox)sender;
            // Resizes the box to its content height whenever the text changes, so rows grow with
            // wrapped descriptions.
            richTextBox.Height = e.NewRectangle.Height;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                components?.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RootNodePluginItem));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.richTextBox = new System.Windows.Forms.RichTextBox();
            this.icon = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.icon)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.Controls.Add(this.richTextBox, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.icon, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // richTextBox
            // 
            this.richTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.richTextBox, "richTextBox");
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.ContentsResized += RichTextBox_ContentsResized;
            // 
            // icon
            // 
            resources.ApplyResources(this.icon, "icon");
            this.icon.Name = "icon";
            this.icon.TabStop = false;
            // 
            // RootNodePluginItem
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "RootNodePluginItem";
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.icon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
