using System;
using System.Drawing;
using System.Windows.Forms;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Speaker.Legacy.SpeakerTreeView;

namespace CameraAssistantExtension.Speaker.Legacy.Forms
{
    /// <summary>
    /// Shown in place of a speaker's audio controls when the speaker has an error or a folder has
    /// no speakers: a caption, the message and, for a speaker, a refresh button.
    /// </summary>
    internal class ErrorUserControl : UserControl
    {
        private readonly Label captionLabel = new Label { AutoSize = true, Font = new Font(SystemFonts.DefaultFont.FontFamily, 12F, FontStyle.Bold) };
        private readonly Label messageLabel = new Label { AutoSize = true, MaximumSize = new Size(450, 0) };
        private readonly Button refreshButton = new Button { AutoSize = true, Text = Resources.Refresh };
        private SpeakerTreeNode node;

        public ErrorUserControl()
        {
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(20) };
            layout.Controls.Add(captionLabel);
            layout.Controls.Add(messageLabel);
            layout.Controls.Add(refreshButton);
            Controls.Add(layout);
            refreshButton.Click += (s, e) => RefreshClicked?.Invoke(node, EventArgs.Empty);
        }

        /// <summary>
        /// Raised with the shown speaker's node as sender.
        /// </summary>
        public event EventHandler RefreshClicked;

        public void SetErrorMessage(string message, string caption)
        {
            node = null;
            captionLabel.Text = caption;
            messageLabel.Text = message;
            refreshButton.Visible = false;
        }

        /// <summary>
        /// Shows the node's error (its tooltip text) and offers to refresh it.
        /// </summary>
        public void SetNewNode(SpeakerTreeNode speakerTreeNode)
        {
            node = speakerTreeNode;
            captionLabel.Text = speakerTreeNode.Text;
            messageLabel.Text = speakerTreeNode.ToolTipText;
            refreshButton.Visible = true;
        }
    }
}
