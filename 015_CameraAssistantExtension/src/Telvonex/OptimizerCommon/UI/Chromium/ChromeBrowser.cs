using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Chromium.Private;
using CefSharp;
using CefSharp.WinForms;
using LoggerRegistryConfig = Telvonex.LoggerRegistryConfig;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.UI.Chromium
{
    /// <summary>
    /// Wraps one ChromiumWebBrowser and tracks whether a load, abort or error display is in
    /// progress, so the CEF load events can choose which state the UI wrapper shows. Cef must be
    /// initialized through Init before any instance is created.
    /// </summary>
    internal class ChromeBrowser : IDisposable, IKeyboardHandler, ISupportTheme
    {
        private const double ZoomLevelMin = -8;
        private const double ZoomLevelMax = 8;
        private const double ZoomBaseFactor = 1.2;
        private const double ZoomStep = 0.2;

        private readonly ITracker tracker;
        private ChromiumWebBrowser chromeBrowser;
        private RequestHandler requestHandler;
        private BrowserUIWrapper browserUIWrapper;
        private AutoResetEvent sessionEvent = new AutoResetEvent (false);

        private string url;
        private bool retrieveSessionId = false;
        private bool isLoadingUrl;
        private bool isAborting;
        private bool isShowingError;
        private double zoomLevel;

        private bool isDevToolsOpen = false;

        public event SessionIdArgsEventHandler FoundSessionId;
        public event EventHandler OnAddressChanged;

        public ChromeBrowser(ITracker tracker)
        {
            this.tracker = tracker;
            requestHandler = new RequestHandler();
            LocalStorage = new Dictionary<string, string>();

            if (!Cef.IsInitialized)
                throw new InvalidOperationException("Chromium has not been initialized, call ChromeBrowser.Init first");

            chromeBrowser = new ChromiumWebBrowser(string.Empty);
            chromeBrowser.RequestHandler = requestHandler;
            chromeBrowser.MenuHandler = new ContextMenuHandler(this);
            chromeBrowser.LoadError += ChromeBrowser_LoadError;
            chromeBrowser.FrameLoadStart += ChromeBrowser_FrameLoadStart;
            chromeBrowser.FrameLoadEnd += ChromeBrowser_FrameLoadEnd;
            chromeBrowser.IsBrowserInitializedChanged += ChromeBrowser_IsBrowserInitializedChanged;
            chromeBrowser.VisibleChanged += ChromeBrowser_VisibleChanged;
            chromeBrowser.AddressChanged += ChromeBrowser_AddressChanged;
            ZoomLevel = 0;

            KeyboardHandler = this;

            var downloadHandler = new DownloadHandler(tracker);
            chromeBrowser.DownloadHandler = downloadHandler;

            browserUIWrapper = new BrowserUIWrapper(chromeBrowser);
            browserUIWrapper.OnRefreshRequested += BrowserUIWrapper_OnRefreshRequested;
            requestHandler.UIWrapper = browserUIWrapper;
        }

        public string Address => chromeBrowser.Address;
        public IDictionary<string, string> LocalStorage { get; set; }

        public IKeyboardHandler KeyboardHandler
        {
            get { return chromeBrowser.KeyboardHandler; }
            set { chromeBrowser.KeyboardHandler = value; }
        }

        /// <summary>
        /// Reading asks the live browser when it is initialized and blocks on the result, so the
        /// getter waits for the browser process. Before initialization, the last value set is
        /// returned.
        /// </summary>
        public double ZoomLevel
        {
            get
            {
                if (chromeBrowser.IsBrowserInitialized)
                    zoomLevel = chromeBrowser.GetZoomLevelAsync().Result;
                return zoomLevel;
            }
            set
            {
                // Values are clamped to the range -8 to 8. A level set before the browser exists
                // is only stored, and it is applied later when a main frame starts loading.
                zoomLevel = value;
                if (zoomLevel < ZoomLevelMin)
                    zoomLevel = ZoomLevelMin;
                else if (zoomLevel > ZoomLevelMax)
                    zoomLevel = ZoomLevelMax;
                if (chromeBrowser.IsBrowserInitialized)
                    chromeBrowser.SetZoomLevel(zoomLevel);
            }
        }
        /// <summary>
        /// Chromium zoom is exponential with base 1.2: level 1 gives 120 %, level -1 gives about 83
        /// %, and level 8 gives about 430 %. The getter reads the cached field and not the browser,
        /// so it can lag the live zoom.
        /// </summary>
        public double ZoomLevelPercent {
            get { return 100.0 * Math.Pow(ZoomBaseFactor, zoomLevel); }
            // A value of zero or less gives a Log result of -Infinity or NaN. -Infinity is clamped
            // to the minimum level, but NaN passes both comparisons unchanged.
            set { ZoomLevel = Math.Log(value / 100.0, ZoomBaseFactor); }
        }

        public static void Init(string cachePath, string cefLibLocation = null)
        {
            InitializationHelper.Init(cachePath, cefLibLocation);
        }

        #region IDisposable

        public void Dispose()
        {
            sessionEvent.Dispose();

            browserUIWrapper.Dispose();
            chromeBrowser.Dispose();
        }

        #endregion

        /// <summary>Applies the theme on both browser and UI wrapper.</summary>
        public void ApplyTheme(Theme theme)
        {
            browserUIWrapper.ApplyTheme(theme);
        }

        /// <summary>Returns the control responsible for the chromium view.</summary>
        public System.Windows.Forms.Control GetUserControl()
        {
            return browserUIWrapper;
        }

        /// <summary>Set basic authentication credentials</summary> 
        public void SetCredentials(string userName, string password)
        {
            requestHandler.SetCredentials(userName, password);
        }

        /// <summary>Starts loading the supplied URL.</summary>
        /// <param name="url">The URL to load.</param>
        /// <param name="retrieveSessionId">True to retrieve session id, otherwise false.</param>
		public void LoadPage(string url, bool retrieveSessionId = false)
        {
            // The flags are cleared first so that FrameLoadStart and FrameLoadEnd no longer
            // suppress updates left over from an earlier abort or error.
            isAborting = false;
            isShowingError = false;
            isLoadingUrl = false;
            this.url = url;
            this.retrieveSessionId = retrieveSessionId;
            // If the browser is not yet initialized or not visible, nothing loads here. The stored
            // url is loaded later by the IsBrowserInitializedChanged or VisibleChanged handler.
            InternalLoadPage();
        }

        /// <summary>Reloads the current URL.</summary>
        public void ReloadPage()
        {
            if (chromeBrowser.IsBrowserInitialized)
            {
                Abort();
                // The reload always passes false for retrieveSessionId, so a page first loaded with
                // session retrieval loses that setting after a reload.
                LoadPage(url);
            }
        }

        /// <summary>
        /// Aborts the ongoing page load by load a blank page. This method can be used to discard the current
        /// URL and avoid the error UI in case of the connection to device being lost before the page has been
        /// correctly unloaded. This will reset the ChromiumBrowser instance to the same state as it was in when
        /// it was first intitialized.
        /// </summary>
        public void Abort()
        {
            isShowingError = false;
            // isAborting makes FrameLoadStart skip its work and makes the about:blank FrameLoadEnd
            // set the Aborted state. It stays set until the next LoadPage call.
            isAborting = true;
            if (chromeBrowser.IsBrowserInitialized)
            {
                chromeBrowser.Stop();
                chromeBrowser.Load("about:blank");
            }
        }

        /// <summary>Shows an error message in the browser.</summary>
        /// <param name="message">The message to show.</param>
        /// <param name="caption">(optional) The caption to show above the message.</param>
        public void ShowError(string message, string caption = null)
        {
            if (chromeBrowser.IsBrowserInitialized)
                chromeBrowser.Stop();
            // Once this is set, later frame loads neither replace the error view with Loading nor
            // with Loaded.
            isShowingError = true;
            browserUIWrapper.SetState(BrowserState.Error, message, caption);
        }

        /// <summary>
        /// GetSessionId blocks until its own cookie visitor reports a session id or its visit ends,
        /// so it runs on a pool thread. Without a session cookie the task completes with null.
        /// </summary>
        public Task<string> GetSessionIdAsync()
        {
            return Task<string>.Factory.StartNew(() =>
            {
                return GetSessionId();
            });
        }

        public async Task<object> ExecuteScriptAsync(string code)
        {
            var frame = chromeBrowser.GetMainFrame();
            var result = await frame.EvaluateScriptAsync(code, frame.Url);
            // A failed evaluation is turned into an exception, so callers that await this method
            // see script errors as faults.
            if (!result.Success)
                throw new Exception(result.Message);
            return result.Result;
        }

        #region IKeyboardHandler

        public bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            return false;
        }

        #endregion

        #region IKeyboardHandler

        public bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            if (type == KeyType.KeyUp)
            {
                if (windowsKeyCode == (int)System.Windows.Forms.Keys.F12)
                {
                    if (isDevToolsOpen) { chromeBrowser.CloseDevTools(); }
                    else { chromeBrowser.ShowDevTools(); }
                    // The flag only follows F12 presses. Dev tools closed by other means leave it
                    // out of step, and the next F12 then toggles the wrong way.
                    isDevToolsOpen = !isDevToolsOpen;
                    return true;
                }
                else if (windowsKeyCode == (int)System.Windows.Forms.Keys.Add)
                {
                    // Plus and minus change the level by 0.2. The method still returns false, so
                    // the key also reaches the page.
                    ZoomLevel += ZoomStep;
                    LoggerRegistryConfig.Log.Debug($"Zoom level: {ZoomLevelPercent:0} % ({ZoomLevel})");
                }
                else if (windowsKeyCode == (int)System.Windows.Forms.Keys.Subtract)
                {
                    ZoomLevel -= ZoomStep;
                    LoggerRegistryConfig.Log.Debug($"Zoom level: {ZoomLevelPercent:0} % ({ZoomLevel})");
                }
            }
            return false;
        }
        #endregion

        private void InternalLoadPage()
        {
            // Both conditions are needed because Load on a hidden or uninitialized browser is
            // deferred. isLoadingUrl stops the two event handlers from starting the same load a
            // second time.
            if (chromeBrowser.IsBrowserInitialized && chromeBrowser.Visible)
            {
                isLoadingUrl = true;
                chromeBrowser.Load(url);
                if (retrieveSessionId)
                {
                    CookieVisitor visitor = new CookieVisitor(tracker);
                    // The handler is attached before the cookie visit starts, so an early report
                    // is not missed.
                    visitor.FoundSessionId += Visitor_FoundSessionId;
                    Cef.GetGlobalCookieManager().VisitAllCookies(visitor);
                }
            }
        }

        private string GetSessionId()
        {
            CookieVisitor visitor = new CookieVisitor(tracker);
            // Not disposed: the visit goes on after the wait and may report again.
            var visitorDone = new ManualResetEventSlim(false);
            visitor.FoundSessionId += (s, e) => visitorDone.Set();
            visitor.FoundSessionId += Visitor_FoundSessionId;
            visitor.VisitEnded += (s, e) => visitorDone.Set();

            // The wait uses an event that only this visitor sets, so reports from other
            // visitors, including one started by InternalLoadPage, do not release it. No visit
            // starts when no cookies can be read.
            if (Cef.GetGlobalCookieManager().VisitAllCookies(visitor))
                visitorDone.Wait();
            return visitor.SessionId;
        }

        private void UpdateLocalStorage()
        {
            if (LocalStorage.Count > 0)
            {
                var script = string.Empty;
                // JSON serialization quotes and escapes both keys and values, so they form valid
                // JavaScript string literals. A null value is written as an empty string.
                foreach (var entry in LocalStorage)
                    script += "window.localStorage[" + JsonConvert.SerializeObject(entry.Key) + "] = " + JsonConvert.SerializeObject(entry.Value ?? string.Empty) + ";";
                // The script is not awaited. The Track call reports failures to the tracker
                // instead of throwing them into the CEF event thread.
                ExecuteScriptAsync(script).Track(tracker, "Update Local Storage");
            }
        }

        private void BrowserUIWrapper_OnRefreshRequested(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(url))
                ReloadPage();
        }

        private void ChromeBrowser_LoadError(object sender, LoadErrorEventArgs args)
        {
            try
            {
                if (!args.Frame.IsMain)
                    return;

                // Aborted errors come from Stop and from navigating away, for example through
                // Abort. They are logged only, so the error view does not appear.
                if (args.ErrorCode == CefErrorCode.Aborted)
                {
                    LoggerRegistryConfig.Log.Debug("LoadError - Aborted");
                }
                else
                {
                    LoggerRegistryConfig.Log.Error("Failed to load page: {0} ({1} {2})", args.FailedUrl, args.ErrorCode, args.ErrorText);

                    var message = $"Error code: {args.ErrorCode}";
                    if (args.ErrorCode == CefErrorCode.ConnectionRefused)
                        message = "Sorry, couldn't contact the device.";
                    // more explanatory message for some errors
                    browserUIWrapper.SetState(BrowserState.Error, message);
                }
            }
            catch (Exception exc)
            {
                tracker.TrackException(exc);
            }
        }

        private void ChromeBrowser_IsBrowserInitializedChanged(object sender, EventArgs e)
        {
            try
            {
                // This handler is where a LoadPage call made before the browser existed finally
                // loads.
                if (!string.IsNullOrEmpty(url) && !isLoadingUrl)
                    InternalLoadPage();
            }
            catch (Exception exc)
            {
                tracker.TrackException(exc);
            }
        }

        private void ChromeBrowser_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                // A page requested while the control was hidden loads when the control becomes
                // visible.
                if (!string.IsNullOrEmpty(url) && !isLoadingUrl)
                    InternalLoadPage();
            }
            catch (Exception exc)
            {
                tracker.TrackException(exc);
            }
        }

        private void ChromeBrowser_AddressChanged(object sender, AddressChangedEventArgs e)
        {
            try
            {
                OnAddressChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception exc)
            {
                tracker.TrackException(exc);
            }
        }

        // Called on the CEF UI thread
        private void ChromeBrowser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            LoggerRegistryConfig.Log.Debug($"FrameLoadStart - IsMain: {e.Frame.IsMain}, URL: {e.Url}");

            // Don't try to do anything if we're currently aborting a load or trying to show an error
            // This is typically only an issue when the connection to the device is lost
            if (isAborting || isShowingError)
                return;

            // No need to update on a client redirect
            if (e.Frame.IsMain && e.TransitionType != TransitionType.ClientRedirect)
            {
                // The local storage is more reliable to update here on a per-URL basis, except for a blank page
                if (e.Url != "about:blank")
                    UpdateLocalStorage();

                // ..and set the UI wrapper state to "Loading"
                browserUIWrapper.SetState(BrowserState.Loading);
                // If zoom is not set here, it won't be set after the page has loaded.
                ZoomLevel = zoomLevel;
            }
        }

        // Called on the CEF UI thread
        private void ChromeBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            LoggerRegistryConfig.Log.Debug($"FrameLoadEnd - IsMain: {e.Frame.IsMain}, URL: {e.Url}");

            try
            {
                if (isAborting)
                {
                    browserUIWrapper.SetState(BrowserState.Aborted);
                }
                else if (!isShowingError)
                {
                    // Loaded is set only when coming from Loading, so subframe ends and loads
                    // after an error or abort leave the current state alone.
                    if (browserUIWrapper.State == BrowserState.Loading)
                    {
                        if (e.Url != "about:blank")
                        {
                            // After a load error the first page to be loaded is always "about:blank", but we don't want that to trigger the loaded state.
                            browserUIWrapper.SetState(BrowserState.Loaded);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                tracker.TrackException(exc);
            }
        }

        private void Visitor_FoundSessionId(object sender, SessionIdArgs e)
        {
            try
            {
                // Signaled before raising the event so the signal is given even if a handler
                // throws.
                sessionEvent.Set();

                FoundSessionId?.Invoke(this, e);
            }
            catch (Exception exc)
            {
                tracker.TrackException(exc);
            }
        }
    }

    internal class SessionIdArgs : EventArgs
    {
        public SessionIdArgs(string sessionId)
        {
            SessionId = sessionId;
        }

        public string SessionId { get; }
    }
}
