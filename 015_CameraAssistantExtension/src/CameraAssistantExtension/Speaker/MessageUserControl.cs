/*
 * Centres an optional picture above a LinkLabel in a one-column table whose outer rows share the
 * spare height. One constructor sets an image with plain text, the other sets text with links.
 * SetText can be called again later and replaces both the text and its links. MaximumSize is
 * passed down to the label, so long text wraps inside the control.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace CameraAssistantExtension.Speaker
{
    /// <summary>
    /// A message for a panel that has nothing else to show: an optional image (a warning or the
    /// loading animation) above a text whose links open in the browser.
    /// </summary>
    public class MessageUserControl : UserControl
    {
        private readonly PictureBox pictureBox = new PictureBox { SizeMode = PictureBoxSizeMode.AutoSize, Anchor = AnchorStyles.None, Visible = false };
        private readonly LinkLabel messageLabel = new LinkLabel { AutoSize = true, Anchor = AnchorStyles.None, TextAlign = ContentAlignment.MiddleCenter };

        public MessageUserControl()
        {
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 4 };
            // The two 50% rows above and below the auto-sized content take equal shares of the
            // leftover height, which centres the picture and the text vertically.
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            layout.Controls.Add(pictureBox, 0, 1);
            layout.Controls.Add(messageLabel, 0, 2);
            Controls.Add(layout);
            messageLabel.LinkClicked += MessageLabel_LinkClicked;
        }

        public MessageUserControl(string text, Image image) : this()
        {
            pictureBox.Image = image;
            // The picture box starts hidden, so without an image its auto-sized row collapses and
            // only the text shows.
            pictureBox.Visible = image != null;
            SetText(text);
        }

        public MessageUserControl(string text, List<string> links) : this()
        {
            SetText(text, links);
        }

        /// <summary>
        /// Declared with new, not override, so this setter runs only when the property is set
        /// through a MessageUserControl reference.
        /// </summary>
        public new Size MaximumSize
        {
            get => base.MaximumSize;
            set
            {
                base.MaximumSize = value;
                // A height of 0 leaves the height unlimited while capping the width, so the
                // auto-sized label wraps onto more lines instead of growing wider.
                messageLabel.MaximumSize = new Size(value.Width, 0);
            }
        }

        /// <summary>
        /// Shows the text; each link is added after it on a line of its own.
        /// </summary>
        public void SetText(string text, List<string> links = null)
        {
            // Old link ranges are dropped first, so they cannot cover parts of the new text.
            messageLabel.Links.Clear();
            messageLabel.Text = text ?? string.Empty;
            foreach (var link in links ?? new List<string>())
            {
                messageLabel.Text += Environment.NewLine;
                // The range starts at the text's length before the link is appended. For example,
                // "Hi" plus a Windows line break is 4 characters, so a 10-character link covers
                // positions 4 to 13.
                messageLabel.Links.Add(messageLabel.Text.Length, link.Length, link);
                messageLabel.Text += link;
            }
        }

        private void MessageLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Anything Process.Start throws for the clicked link goes to the tracker instead
                // of reaching the UI.
                Process.Start(e.Link.LinkData as string);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
