/*
 * Hosts one Chromium browser in a small borderless form and exposes it through IWebBrowserControl.
 * The constructor builds the form, creates the ChromeBrowser and docks its user control to fill
 * the form. Every interface member then forwards to that ChromeBrowser, so the form keeps no
 * browser state of its own. Disposing the form also disposes the ChromeBrowser.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.WebBrowser.Chromium;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Telvonex.WebBrowser
{
    internal class BrowserWindow : Form, IWebBrowserControl
    {
        private readonly ChromeBrowser chromeBrowser;
        private IContainer components = null;

        public BrowserWindow()
        {
            InitializeComponent();

            // The browser reports through the shared tracker instance. Its user control is docked
            // to fill, so it resizes with the form.
            this.chromeBrowser = new ChromeBrowser(TrackerFactory.Instance);
            var control = this.chromeBrowser.GetUserControl();
            control.Dock = DockStyle.Fill;

            this.Controls.Add(control);
        }

        #region IWebBrowserControl

        public double ZoomLevelPercent
        {
            get { return this.chromeBrowser.ZoomLevelPercent; }
            set { this.chromeBrowser.ZoomLevelPercent = value; }
        }

        public IReadOnlyDictionary<string, string> LocalStorage
        {
            get { return this.chromeBrowser.LocalStorage; }
            set { this.chromeBrowser.LocalStorage = value; }
        }

        public BrowserSecurityOptions SecurityOptions
        {
            get { return this.chromeBrowser.SecurityOptions; }
            set { this.chromeBrowser.SecurityOptions = value; }
        }

        public int CefPageError
        {
            get { return this.chromeBrowser.CefPageError; }
        }

        /// <summary>
        /// Abort can run while the form is closing. Only the disposed case is ignored; any other
        /// exception still propagates.
        /// </summary>
        public void Abort()
        {
            try
            {
                this.chromeBrowser.Abort();
            }
            catch (ObjectDisposedException)
            {
                // This may happen if the abort is executed during close
            }
        }

        /// <summary>
        /// Dark mode sets a grey palette with the dark hint. Light mode passes a default Theme and
        /// leaves its values to that type.
        /// </summary>
        public void ApplyTheme(bool useDarkTheme)
        {
            if (useDarkTheme)
            {
                var theme = new Theme()
                {
                    BackColor = DraraDex.Grey11,
                    SelectedBackColor = DraraDex.Grey9,
                    ForeColor = DraraDex.Grey2,
                    SelectedForeColor = DraraDex.Grey2,
                    ThemeHint = ThemeHint.Dark
                };

                this.chromeBrowser.ApplyTheme(theme);
            }
            else
            {
                this.chromeBrowser.ApplyTheme(new Theme());
            }
        }

        public Task<object> ExecuteScriptAsync(string code)
        {
            return this.chromeBrowser.ExecuteScriptAsync(code);
        }

        public void LoadPage(string url)
        {
            this.chromeBrowser.LoadPage(url, false);
        }

        public Task<string> FindWebFrameAsync(string url, string frameUrlMatch)
        {
            // The frame lookup runs synchronously here and is wrapped in an already completed
            // task, so awaiting it never yields.
            return Task.FromResult(chromeBrowser.FindWebFrame(url, frameUrlMatch));
        }

        public void ReloadPage()
        {
            this.chromeBrowser.ReloadPage();
        }

        public void SetCredentials(Credentials credentials)
        {
            this.chromeBrowser.SetCredentials(credentials);
        }

        public void SetUserCameraAccess(string host)
        {
            this.chromeBrowser.SetUserCameraAccess(host);
        }

        public void PinServerCertificate(string publicKey)
        {
            this.chromeBrowser.PinServerCertificate(publicKey);
        }

        public void ShowError(string message, string caption = null)
        {
            this.chromeBrowser.ShowError(message, caption);
        }

        #endregion IWebBrowserControl

        /// <summary>
        /// The ChromeBrowser is disposed whatever the value of disposing; the designer components
        /// are disposed only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (this.chromeBrowser != null)
            {
                this.chromeBrowser.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// A tool window with no control box, icon or taskbar entry. WebBrowserManager sets its own
        /// position and size when it creates one.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            // Form properties
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(117, 88);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "BrowserWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;

            this.ResumeLayout(false);
        }
    }
}
