/*
 * Hosts a Chromium browser control and shows a loader, a refresh icon or an error panel around it,
 * depending on a single browser state. SetState is the one place that changes that state: it
 * marshals itself onto the UI thread and then sets the browser's docking and size and the
 * visibility of the overlay controls. ApplyTheme stores the theme that UpdatePictureBoxImage later
 * reads. For that reason ApplyTheme must run before SetState moves to Aborted, Loading or Error.
 * Clicking the progress image in Aborted or Error raises OnRefreshRequested so the owner can
 * reload.
 */
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using CefSharp.WinForms;
using System;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.LoggerRegistryConfig;
using Telvonex.DeviceBrowser.Properties;

namespace Telvonex.DeviceBrowser.UI.Chrome
{
    internal partial class BrowserUIWrapper : UserControl, ISupportTheme
    {
        public event EventHandler OnRefreshRequested;
        private readonly ChromiumWebBrowser chromiumWebBrowser;
        /// <summary>
        /// Written only by SetState, always on the UI thread; the click handler and
        /// UpdatePictureBoxImage read it to choose their behaviour.
        /// </summary>
        public BrowserState State { get; private set; }

        private Theme theme;
        public BrowserUIWrapper(ChromiumWebBrowser chromiumWebBrowser)
        {
            InitializeComponent();

            this.chromiumWebBrowser = chromiumWebBrowser;
            this.Controls.Add(chromiumWebBrowser); // Note: the WebBrowser is fullscreen, and will cover the UI if visible

            // Initialized neither reads the theme nor shows the progress image, so it is safe to
            // call before ApplyTheme.
            SetState(BrowserState.Initialized);
        }

        public void ApplyTheme(Theme theme)
        {
            this.theme = theme;

            this.BackColor = theme.BackColor;
            
            // Error panel
            errorPanel.BackColor = theme.ThemeHint == ThemeHint.Dark ? DraraDex.Grey9 : DraraDex.Grey1;
            // Colorizes whatever image the box currently holds, so each later call starts from the
            // last colorized result.
            iconPictureBox.Image = ImageManipulator.Colorize(iconPictureBox.Image, theme.ForeColor);
            titleLabel.ForeColor = theme.ForeColor;
            errorLabel.ForeColor = theme.ForeColor;

            // Progress control
            progressPictureBox.BackColor = theme.BackColor;
            UpdatePictureBoxImage(theme);
        }

        public void SetState(BrowserState state, string message = null, string caption = null)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke only queues the call, so State is not yet updated when SetState
                // returns on another thread.
                this.BeginInvoke(new Action<BrowserState, string, string>(SetState), state, message, caption);
                return;
            }

            Log.Debug("Browser state: {0}", state.ToString());

            this.State = state;

            switch (this.State)
            {
                case BrowserState.Initialized:
                    // Web Browser final fixes
                    chromiumWebBrowser.Dock = System.Windows.Forms.DockStyle.None;
                    // Shrinking the undocked browser to 1x1 stops it from covering the loader and
                    // error panel. It still stays in Controls, so it can keep loading.
                    chromiumWebBrowser.Size = new System.Drawing.Size(1, 1);

                    // Error Panel
                    errorPanel.Visible = false;

                    // Progress control
                    progressPictureBox.Visible = false;

                    break;
                case BrowserState.Aborted:
                    // Web Browser final fixes
                    chromiumWebBrowser.Dock = System.Windows.Forms.DockStyle.None;
                    chromiumWebBrowser.Size = new System.Drawing.Size(1, 1);

                    // Error Panel
                    errorPanel.Visible = false;

                    // Progress control
                    UpdatePictureBoxImage(theme);
                    progressPictureBox.Visible = true;

                    break;
                case BrowserState.Loading:
                    // Web Browser final fixes
                    chromiumWebBrowser.Dock = System.Windows.Forms.DockStyle.None;
                    chromiumWebBrowser.Size = new System.Drawing.Size(1, 1);

                    // Error Panel
                    errorPanel.Visible = false;

                    // Progress control
                    UpdatePictureBoxImage(theme);
                    progressPictureBox.Visible = true;
                    break;
                case BrowserState.Loaded:
                    // Error Panel
                    errorPanel.Visible = false;

                    // Progress control
                    progressPictureBox.Visible = false;

                    // Web Browser final fixes
                    chromiumWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;

                    // Docking to Fill overrides the earlier 1x1 size and lets the browser cover
                    // the whole wrapper, which hides the overlays beneath it.
                    break;
                case BrowserState.Error:
                    // Error Panel
                    titleLabel.Text = !string.IsNullOrEmpty(caption) ? caption : "Error loading content";
                    errorLabel.Text = message;
                    errorPanel.Visible = true;

                    // Progress control
                    UpdatePictureBoxImage(theme);
                    // In the Error state, State is not Loading, so UpdatePictureBoxImage has
                    // already swapped in the refresh icon that the user can click.
                    progressPictureBox.Visible = true;

                    // Web Browser final fixes
                    chromiumWebBrowser.Dock = System.Windows.Forms.DockStyle.None;
                    chromiumWebBrowser.Size = new System.Drawing.Size(1, 1);

                    break;
            }
        }

        private void UpdatePictureBoxImage(Theme theme)
        {
            // Only Loading shows the theme-specific loader. Aborted and Error get a refresh icon
            // tinted white on dark themes and grey otherwise.
            if (this.State == BrowserState.Loading)
            {
                progressPictureBox.Image = theme.ThemeHint == ThemeHint.Dark ?  Resources.LoaderDarkTheme : Resources.Loader;

            }
            else
            {    
                progressPictureBox.Image = ImageManipulator.Colorize(Resources.Refresh_32x32, theme.ThemeHint == ThemeHint.Dark ? Color.White : DraraDex.Grey7);            
            }
        }

        private void ProgressPictureBox_Click(object sender, EventArgs e)
        {
            // In Loading the same box shows the loader, so clicks there are ignored and raise
            // nothing.
            if (this.State == BrowserState.Aborted || this.State == BrowserState.Error)
            {
                OnRefreshRequested?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
