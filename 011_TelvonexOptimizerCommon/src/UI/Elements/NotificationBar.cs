using System;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// One line of notice shown in a <see cref="NotificationBarContainer"/>: an icon, the info
    /// text, an optional input box and a close button. The part of Info after its last double
    /// space is a link (e.g. "Page asks.  Okay"); clicking it raises OnLinkClicked, the close
    /// button raises OnClose. Both events pass the bar itself as sender.
    /// </summary>
    public class NotificationBar : UserControl, ISupportTheme
    {
        private const string LinkSeparator = "  ";

        private readonly PictureBox iconPictureBox;
        private readonly LinkLabel infoLinkLabel;
        private readonly TextBox userInputTextBox;
        private readonly Button closeButton;
        private readonly BorderPanel borderPanel;
        private bool enableUserInput;

        public event EventHandler OnLinkClicked;

        public event EventHandler OnClose;

        public NotificationBar(Image closeImage)
        {
            iconPictureBox = new PictureBox { SizeMode = PictureBoxSizeMode.CenterImage, Size = new Size(16, 16), Anchor = AnchorStyles.None, Margin = new Padding(6, 3, 3, 3) };
            infoLinkLabel = new LinkLabel { AutoSize = true, Anchor = AnchorStyles.Left, LinkArea = new LinkArea(0, 0) };
            userInputTextBox = new TextBox { Width = 200, Anchor = AnchorStyles.Left, Visible = false };
            closeButton = new Button { Image = closeImage, FlatStyle = FlatStyle.Flat, Size = new Size(24, 24), Anchor = AnchorStyles.None };
            closeButton.FlatAppearance.BorderSize = 0;
            borderPanel = new BorderPanel { Dock = DockStyle.Bottom, Height = 1 };

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, RowCount = 1, AutoSize = true };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.Controls.Add(iconPictureBox, 0, 0);
            layout.Controls.Add(infoLinkLabel, 1, 0);
            layout.Controls.Add(userInputTextBox, 2, 0);
            layout.Controls.Add(closeButton, 3, 0);

            infoLinkLabel.LinkClicked += InfoLinkLabel_LinkClicked;
            closeButton.Click += CloseButton_Click;

            SuspendLayout();
            Controls.Add(layout);
            Controls.Add(borderPanel);
            AutoSize = true;
            ResumeLayout(true);
            ApplyTheme(new Theme());
        }

        public Image Icon
        {
            get => iconPictureBox.Image;
            set => iconPictureBox.Image = value;
        }

        public string Info
        {
            get => infoLinkLabel.Text;
            set
            {
                infoLinkLabel.Text = value ?? string.Empty;
                var separator = infoLinkLabel.Text.LastIndexOf(LinkSeparator, StringComparison.Ordinal);
                var linkStart = separator < 0 ? infoLinkLabel.Text.Length : separator + LinkSeparator.Length;
                infoLinkLabel.LinkArea = new LinkArea(linkStart, infoLinkLabel.Text.Length - linkStart);
            }
        }

        public bool EnableUserInput
        {
            get => enableUserInput;
            set
            {
                enableUserInput = value;
                userInputTextBox.Visible = value;
            }
        }

        public string UserInput
        {
            get => userInputTextBox.Text;
            set => userInputTextBox.Text = value ?? string.Empty;
        }

        public void ApplyTheme(Theme theme)
        {
            BackColor = theme.BackColor;
            ForeColor = theme.ForeColor;
            infoLinkLabel.ForeColor = theme.ForeColor;
            closeButton.BackColor = theme.BackColor;
            borderPanel.BackColor = theme.BorderColor;
        }

        private void InfoLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                OnLinkClicked?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            try
            {
                OnClose?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
