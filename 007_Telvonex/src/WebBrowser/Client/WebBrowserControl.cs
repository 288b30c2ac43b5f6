/*
 * Embeds a browser window that belongs to an IWebBrowserManager, reached over remoting, into a
 * WinForms control and exposes it as IWebBrowserControl. The constructor asks the manager for a
 * new browser id, takes that browser's native window handle and reparents it into this control;
 * OnResize then keeps it sized to fit. Every member forwards to the manager with the stored id. A
 * RemotingException in any member nulls the manager, after which members do nothing and return
 * fallback values. A one-second timer polls the manager's Status and, once it gets null, replaces
 * the browser with an error label.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.WebBrowser.Communication;
using Telvonex.WebBrowser.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Telvonex.WebBrowser.Client
{
    public class WebBrowserControl : Control, IWebBrowserControl
    {
        /// <summary>
        /// Id assigned by the manager in CreateNew. Every forwarded call passes it so the manager
        /// can find the matching browser.
        /// </summary>
        private readonly int browserId;
        /// <summary>
        /// Native handle of the remote browser window, or IntPtr.Zero when it could not be
        /// embedded.
        /// </summary>
        private readonly IntPtr window;
        private readonly Timer statusTimer;
        /// <summary>
        /// Becomes null once the manager has failed. Every member checks it, so null means the
        /// browser is gone for good.
        /// </summary>
        private IWebBrowserManager webBrowserManager;

        /// <summary>
        /// Last known zoom, returned when the manager can no longer be asked.
        /// </summary>
        private double zoomLevelPercent;

        public WebBrowserControl(IWebBrowserManager webBrowserManager)
        {
            // Created before the try so Dispose always has a timer to dispose, even when
            // construction takes the crash path.
            this.statusTimer = new Timer();

            try
            {
                // Walks the first open form's active-control chain to find the control that has
                // focus now, so focus can be given back to it once the browser is embedded.
                var focusedControl = FindFocusedControl(Application.OpenForms[0]);

                this.webBrowserManager = webBrowserManager;
                this.browserId = webBrowserManager.CreateNew();
                this.zoomLevelPercent = webBrowserManager.GetZoomLevelPercent(this.browserId);

                Log.Debug(string.Format("Web browser control created. Id: {0}. {1}", this.browserId, webBrowserManager.Status));

                this.window = webBrowserManager.GetWindow(this.browserId);

                try
                {
                    // Reading Handle creates this control's window if needed. SetParent makes the
                    // browser window its child, the style call replaces the whole style with the
                    // single visible flag, and MoveWindow fills the current client size.
                    NativeMethods.SetParent(this.window, this.Handle);
                    NativeMethods.SetWindowLong(this.window, NativeMethods.GwlStyle, NativeMethods.WsVisible);
                    NativeMethods.MoveWindow(this.window, 0, 0, this.Width, this.Height, true);

                    Log.Debug("Web browser control embedded.");
                }
                catch (TypeLoadException e)
                {
                    // Without Win32 (Mono elsewhere) the browser window stays a window of its own.
                    Log.Debug("Web browser control not embedded: " + e.Message);
                    // Zero tells OnResize that there is no embedded window to move.
                    this.window = IntPtr.Zero;
                }

                if (focusedControl != null)
                {
                    focusedControl.Focus();
                }

                // Polls once per second; see StatusTimer_Tick.
                this.statusTimer.Interval = 1000;
                this.statusTimer.Tick += StatusTimer_Tick;
                this.statusTimer.Start();
            }
            catch (RemotingException)
            {
                this.HandleWebBrowserManagerCrash();
            }
        }

        /// <summary>
        /// Also turns false after construction, as soon as any call hits a RemotingException.
        /// </summary>
        public bool IsInitialized { get { return this.webBrowserManager != null; } }

        #region IWebBrowserControl

        public double ZoomLevelPercent
        {
            get
            {
                try
                {
                    if (this.webBrowserManager != null)
                    {
                        // Refreshes the cached value on each read. After a failure, the last
                        // cached value is returned.
                        this.zoomLevelPercent = this.webBrowserManager.GetZoomLevelPercent(this.browserId);
                    }
                }
                catch (RemotingException)
                {
                    this.webBrowserManager = null;
                }

                return this.zoomLevelPercent;
            }
            set
            {
                try
                {
                    // The value is cached before the remote call, so a later get returns it even
                    // if the manager is gone.
                    this.zoomLevelPercent = value;
                    this.webBrowserManager?.SetZoomLevelPercent(this.browserId, this.zoomLevelPercent);
                }
                catch (RemotingException)
                {
                    this.webBrowserManager = null;
                }
            }
        }

        public IReadOnlyDictionary<string, string> LocalStorage
        {
            get
            {
                try
                {
                    if (this.webBrowserManager != null)
                    {
                        return this.webBrowserManager.GetLocalStorage(this.browserId);
                    }
                }
                catch (RemotingException)
                {
                    this.webBrowserManager = null;
                }

                // A fresh empty dictionary stands in when the browser cannot be asked.
                return new Dictionary<string, string>();
            }
            set
            {
                try
                {
                    this.webBrowserManager?.SetLocalStorage(this.browserId, value);
                }
                catch (RemotingException)
                {
                    this.webBrowserManager = null;
                }
            }
        }

        public BrowserSecurityOptions SecurityOptions
        {
            get
            {
                try
                {
                    if (this.webBrowserManager != null)
                    {
                        return this.webBrowserManager.GetSecurityOptions(this.browserId);
                    }
                }
                catch (RemotingException)
                {
                    this.webBrowserManager = null;
                }

                return BrowserSecurityOptions.Default;
            }
            set
            {
                try
                {
                    this.webBrowserManager?.SetSecurityOptions(this.browserId, value);
                }
                catch (RemotingException)
                {
                    this.webBrowserManager = null;
                }
            }
        }

        public int CefPageError
        {
            get
            {
                try
                {
                    // Zero is returned until this control has a handle, and also after a failure.
                    if (this.webBrowserManager != null && this.IsHandleCreated)
                    {
                        return this.webBrowserManager.GetCefPageError(this.browserId);
                    }
                }
                catch (RemotingException)
                {
                    this.webBrowserManager = null;
                }

                return 0;
            }
        }

        public void SetUserCameraAccess(string host)
        {
            try
            {
                this.webBrowserManager?.SetUserCameraAccess(this.browserId, host);
            }
            catch (RemotingException)
            {
                this.webBrowserManager = null;
            }
        }

        public void SetCredentials(Credentials credentials)
        {
            try
            {
                this.webBrowserManager?.SetCredentials(this.browserId, credentials);
            }
            catch (RemotingException)
            {
                this.webBrowserManager = null;
            }
        }

        public void PinServerCertificate(string publicKey)
        {
            try
            {
                this.webBrowserManager?.PinServerCertificate(this.browserId, publicKey);
            }
            catch (RemotingException)
            {
                this.webBrowserManager = null;
            }
        }

        public void LoadPage(string url)
        {
            try
            {
                this.webBrowserManager?.LoadPage(this.browserId, url);
            }
            catch (RemotingException)
            {
                this.webBrowserManager = null;
            }
        }

        /// <summary>
        /// Threaded method.Find the first web frame that matches the given url match.
        /// </summary>
        /// <param name="url">The url of the main frame where the search begins.</param>
        /// <param name="frameUrlMatch">The url of the frame to test against.Ignores protocol and ignores trailing slashes.</param>
        /// <returns>System.String.</returns>
        public Task<string> FindWebFrameAsync(string url, string frameUrlMatch)
        {
            // The remote lookup blocks, so it runs on the thread pool. The task yields null when
            // the manager was already gone and an empty string when the call itself fails.
            return Task.Run(() =>
            {
                try
                {
                    return this.webBrowserManager?.FindWebFrame(this.browserId, url, frameUrlMatch);
                }
                catch (RemotingException)
                {
                    this.webBrowserManager = null;
                    return string.Empty;
                }
            });
        }

        public void ReloadPage()
        {
            try
            {
                this.webBrowserManager?.ReloadPage(this.browserId);
            }
            catch (RemotingException)
            {
                this.webBrowserManager = null;
            }
        }

        public void Abort()
        {
            try
            {
                this.webBrowserManager?.Abort(this.browserId);
            }
            catch (RemotingException)
            {
                this.webBrowserManager = null;
            }
        }

        [Localizable(false)]
        public Task<object> ExecuteScriptAsync(string code)
        {
            if (this.webBrowserManager != null)
            {
                try
                {
                    return this.webBrowserManager?.ExecuteScriptAsync(this.browserId, code);
                }
                catch (RemotingException)
                {
                    this.webBrowserManager = null;
                }
            }

            // Reached when the manager is null or the call failed. The caller gets a faulted task
            // rather than a thrown exception.
            return Task.FromException<object>(new Exception("WebBrowser not running"));
        }

        public void ShowError(string message, string caption = null)
        {
            try
            {
                this.webBrowserManager?.ShowError(this.browserId, message, caption);
            }
            catch (RemotingException)
            {
                this.webBrowserManager = null;
            }
        }

        public void ApplyTheme(bool useDarkTheme)
        {
            try
            {
                this.webBrowserManager?.ApplyTheme(this.browserId, useDarkTheme);
            }
            catch (RemotingException)
            {
                this.webBrowserManager = null;
            }
        }

        #endregion IWebBrowserControl

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the timer is owned here. The remote browser is closed in OnHandleDestroyed.
                this.statusTimer.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override void OnResize(EventArgs e)
        {
            // Keeps the embedded window matched to this control's size.
            if (window != IntPtr.Zero)
            {
                try
                {
                    NativeMethods.MoveWindow(window, 0, 0, Width, Height, true);
                }
                catch (TypeLoadException)
                {
                    // Without Win32 there is no embedded window to move.
                }
            }

            base.OnResize(e);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            try
            {
                // Asks the manager to close and drop this browser when the control's window goes
                // away. Status is read afterwards, so the log shows the remaining count.
                this.webBrowserManager?.Close(this.browserId);

                Log.Debug(string.Format("Web browser control closed. Id: {0}. {1}", this.browserId, this.webBrowserManager?.Status));
            }
            catch (RemotingException)
            {
                this.webBrowserManager = null;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("WebBrowserControl OnHandleDestroyed Error", ex);
            }

            base.OnHandleDestroyed(e);
        }

        private Control FindFocusedControl(Control control)
        {
            // Descends through ActiveControl while the control is a container, for example from a
            // form to its active panel to the text box inside it. It returns the last control
            // reached, or null if a container has no active control.
            var container = control as IContainerControl;

            while (container != null)
            {
                control = container.ActiveControl;
                container = control as IContainerControl;
            }

            return control;
        }

        private void HandleWebBrowserManagerCrash()
        {
            // Nulling the manager turns every later member into a no-op. The label docks to fill
            // and shows the localized crash message.
            Tracker.Instance.TrackEvent("WebBrowser Stopped Working");

            this.webBrowserManager = null;

            Controls.Add(new Label()
            {
                Text = Resources.WebBrowserCrashedError,
                BackColor = DraraDex.Grey7,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Dock = DockStyle.Fill,
                Padding = new Padding(16)
            });
        }

        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            string status = null;

            try
            {
                status = this.webBrowserManager?.Status;
            }
            catch (RemotingException)
            {
            }

            // Null means either that the call failed or that an earlier member already nulled the
            // manager. So one failed call anywhere leads to the crash label within about a second.
            if (status == null)
            {
                this.statusTimer.Stop();
                HandleWebBrowserManagerCrash();
            }
        }
    }
}
