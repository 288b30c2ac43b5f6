using System;
using System.Drawing;
using System.Windows.Forms;

namespace CameraAssistantExtension.SiteController
{
    /// <summary>
    /// Shows the test steps' requests, responses and errors, one line per AddText call; the value
    /// "line" draws a separator.
    /// </summary>
    class DebugWindow : Form
    {
        private readonly TextBox textBoxLog = new TextBox();

        public DebugWindow()
        {
            Text = "Site controller debug";
            Size = new Size(800, 600);
            textBoxLog.Multiline = true;
            textBoxLog.ReadOnly = true;
            textBoxLog.ScrollBars = ScrollBars.Both;
            textBoxLog.Dock = DockStyle.Fill;
            Controls.Add(textBoxLog);
            // Closing only hides the window, so the show-debug button can open it again.
            FormClosing += (s, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            };
        }

        public void AddText(params string[] values)
        {
            var line = values.Length == 1 && values[0] == "line" ? new string('-', 80) : string.Concat(values);
            textBoxLog.AppendText(line + Environment.NewLine);
        }
    }
}
