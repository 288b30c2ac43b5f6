/*
 * Hosts a CefSharp ChromiumWebBrowser inside a BrowserUIWrapper control and turns CefSharp load
 * events into the wrapper's Loading, Loaded, Error and Aborted states. The public calls LoadPage,
 * FindWebFrame, Abort and ShowError reset or set shared flags, and the event handlers read those
 * flags to decide which state to show. A requested URL is kept in url and loaded only once the
 * browser is both initialized and visible; the init and visibility handlers replay it if it was
 * requested earlier. Two wait handles let callers block: getFrameEvent until a matching frame's
 * text is read or another load releases it, and sessionEvent until a cookie visit reports a
 * session id or ends. ChromeBrowser.Init must have initialized Cef before any instance is
 * constructed.
 */
namespace Telvonex.WebBrowser.Chromium
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using Telvonex.ApplicationTracking;
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon.UI;
    using Telvonex.WebBrowser.Chromium.Private;
    using Telvonex.WebBrowser.Properties;

    using CefSharp;
    using CefSharp.WinForms;

    internal class ChromeBrowser : IDisposable, IKeyboardHandler, ISupportTheme
    {
        [Localizable(false)]
        private const string BlankUrl = "about:blank";

        private readonly ITracker tracker;
        private readonly ChromiumWebBrowser chromeBrowser;

        private readonly DownloadHandler downloadHandler;
        private readonly MediaPermissionHandler mediaPermissionHandler;
        private readonly BrowserUIWrapper browserUIWrapper;
        /// <summary>
        /// Last requested URL; kept so it can be loaded later when the browser becomes ready, and
        /// reused by ReloadPage.
        /// </summary>
        private string url;

        /// <summary>
        /// True once Load has been issued for url, so the init and visibility handlers do not start
        /// the same load again.
        /// </summary>
        private bool isLoadingUrl;
        /// <summary>
        /// Set while a main frame is loading and cleared at every frame end, so LoadingStateChanged
        /// does not report Loaded in between.
        /// </summary>
        private bool isFrameLoading;
        /// <summary>
        /// Stays true from Abort until the next LoadPage or FindWebFrame, so the about:blank
        /// navigation is neither treated as a real load nor shown as loaded.
        /// </summary>
        private bool isAborting;
        /// <summary>
        /// Once set, Loading and Loaded states no longer replace the error shown in the wrapper.
        /// </summary>
        private bool isShowingError;
        /// <summary>
        /// Auto-reset, so one Set releases one waiting GetSessionId.
        /// </summary>
        private readonly AutoResetEvent sessionEvent = new AutoResetEvent(false);
        /// <summary>
        /// Manual-reset, so after any Set it stays signalled until FindWebFrame resets it;
        /// LoadPage, Abort and a new FindWebFrame use this to release a waiter.
        /// </summary>
        private readonly ManualResetEvent getFrameEvent = new ManualResetEvent(false);
        private CefErrorCode lastErrorCode;
        private bool retrieveSessionId;

        private bool isDevToolsOpen;

        /// <summary>
        /// Cached zoom, so a level set before the browser is initialized is not lost and can be
        /// reapplied at each main frame start.
        /// </summary>
        private double zoomLevel;
        /// <summary>
        /// Substring that a loaded frame URL must contain for FindWebFrame to finish; null or empty
        /// disables matching.
        /// </summary>
        private string frameUrlMatch;
        private string foundFrameContent;

        public ChromeBrowser(ITracker tracker)
        {
            this.tracker = tracker;

            this.downloadHandler = new DownloadHandler(tracker);
            this.mediaPermissionHandler = new MediaPermissionHandler(tracker);
            this.LocalStorage = new System.Collections.Generic.Dictionary<string, string>();

            // Checked before any ChromiumWebBrowser is created, so an uninitialized Cef fails here
            // with an explicit message.
            if (!Cef.IsInitialized.GetValueOrDefault())
            {
                this.ThrowInitializationError();
            }

            // Empty address so nothing loads until LoadPage or FindWebFrame supplies a URL.
            this.chromeBrowser = new ChromiumWebBrowser(string.Empty);
            this.browserUIWrapper = new BrowserUIWrapper(this.chromeBrowser);
            this.browserUIWrapper.OnRefreshRequested += this.BrowserUIWrapper_OnRefreshRequested;

            this.chromeBrowser.RequestHandler = this.browserUIWrapper;
            this.chromeBrowser.JsDialogHandler = this.browserUIWrapper;
            this.chromeBrowser.DownloadHandler = this.downloadHandler;
            this.chromeBrowser.PermissionHandler = this.mediaPermissionHandler;
            this.chromeBrowser.MenuHandler = new ContextMenuHandler(this);

            this.chromeBrowser.LoadError += this.ChromeBrowser_LoadError;
            this.chromeBrowser.FrameLoadStart += this.ChromeBrowser_FrameLoadStart;
            this.chromeBrowser.FrameLoadEnd += this.ChromeBrowser_FrameLoadEnd;

            this.chromeBrowser.IsBrowserInitializedChanged += this.ChromeBrowser_IsBrowserInitializedChanged;
            this.chromeBrowser.VisibleChanged += this.ChromeBrowser_VisibleChanged;
            this.chromeBrowser.AddressChanged += this.ChromeBrowser_AddressChanged;
            this.chromeBrowser.LoadingStateChanged += this.ChromeBrowser_LoadingStateChanged;

            // Goes through the setter, so the value is clamped and applied if the browser is
            // already initialized.
            this.ZoomLevel = 0D;
            // Routes key events to OnKeyEvent below for the F12 and zoom shortcuts.
            this.KeyboardHandler = this;
        }

        public event SessionIdArgsEventHandler FoundSessionId;

        public event EventHandler OnAddressChanged;

        public string Address => this.chromeBrowser.Address;

        public System.Collections.Generic.IReadOnlyDictionary<string, string> LocalStorage { get; set; }

        public IKeyboardHandler KeyboardHandler
        {
            get => this.chromeBrowser.KeyboardHandler;
            set => this.chromeBrowser.KeyboardHandler = value;
        }

        public double ZoomLevel
        {
            get
            {
                // When initialized, the live level is read by blocking on the async call and
                // cached; otherwise the cached value is returned.
                if (this.chromeBrowser.IsBrowserInitialized)
                {
                    this.zoomLevel = this.chromeBrowser.GetZoomLevelAsync().Result;
                }

                return this.zoomLevel;
            }

            set
            {
                // Clamped to the range -8 to 8; for example 9.5 becomes 8. Before initialization
                // the value is only stored and is applied later by FrameLoadStart.
                this.zoomLevel = value;

                if (this.zoomLevel < -8D)
                {
                    this.zoomLevel = -8D;
                }
                else if (this.zoomLevel > 8D)
                {
                    this.zoomLevel = 8D;
                }

                if (this.chromeBrowser.IsBrowserInitialized)
                {
                    this.chromeBrowser.SetZoomLevel(this.zoomLevel);
                }
            }
        }

        public double ZoomLevelPercent
        {
            // Percent is 100 times 1.2 to the power of the level, read from the cached field:
            // level 0 gives 100 %, 1 gives 120 %, the limits of 8 and -8 give about 430 % and 23
            // %.
            get => 100D * Math.Pow(1.2, this.zoomLevel);

            // Inverse of the getter: 144 % gives log base 1.2 of 1.44, which is level 2. A value
            // of 0 yields negative infinity, which the clamp turns into -8.
            set => this.ZoomLevel = Math.Log(value / 100D, 1.2);
        }

        public BrowserSecurityOptions SecurityOptions
        {
            get => this.browserUIWrapper.SecurityOptions;

            set => this.browserUIWrapper.SecurityOptions = value;
        }

        /// <summary>
        /// Zero-based code of the last main-frame load error; reset by LoadPage, FindWebFrame and
        /// Abort, set by ChromeBrowser_LoadError.
        /// </summary>
        public int CefPageError => (int)this.lastErrorCode;

        public static void Init(string cachePath, string cefLibLocation = null)
        {
            InitializationHelper.Init(cachePath, cefLibLocation);
        }

        public static void Close()
        {
            InitializationHelper.Close();
        }

        public void SetUserCameraAccess(string host)
        {
            this.mediaPermissionHandler.SetMediaAccess(host, MediaAccessPermissionType.DeviceVideoCapture);
        }

        public void Dispose()
        {
            this.sessionEvent.Dispose();
            this.getFrameEvent.Dispose();
            this.browserUIWrapper.Dispose();
            this.chromeBrowser.Dispose();
        }

        public void ApplyTheme(Theme theme)
        {
            this.browserUIWrapper.ApplyTheme(theme);
        }

        public Control GetUserControl()
        {
            return this.browserUIWrapper;
        }

        public void SetCredentials(Credentials credentials)
        {
            this.browserUIWrapper.SetCredentials(credentials);
        }

        public void PinServerCertificate(string publicKey)
        {
            this.browserUIWrapper.PinServerCertificate(publicKey);
        }

        /// <summary>
        /// Starts a navigation without waiting for it. When retrieveSessionId is true, a cookie
        /// visit runs alongside and raises FoundSessionId if a session cookie is found.
        /// </summary>
        public void LoadPage(string url, bool retrieveSessionId = false)
        {
            Log.Debug("Browser: LoadPage - " + url);

            try
            {
                // Any FindWebFrame still waiting returns with whatever content it has, null if no
                // frame matched.
                this.getFrameEvent.Set(); // Release if we have an active FindWebFrame
                this.isFrameLoading = false;
                this.isAborting = false;
                this.isShowingError = false;
                this.isLoadingUrl = false;
                this.lastErrorCode = CefErrorCode.None;
                // Cleared so frames of this page no longer complete an earlier FindWebFrame.
                this.frameUrlMatch = null;

                this.url = url;
                this.retrieveSessionId = retrieveSessionId;

                this.InternalLoadPage();
            }
            catch (ObjectDisposedException)
            {
                // Ignore
            }
        }

        /// <summary>
        /// Blocks the calling thread until a frame whose URL contains frameUrlMatch has loaded and
        /// its text is read, or until LoadPage, Abort or another FindWebFrame releases it, in which
        /// case it can return null. If the browser is not yet initialized or visible, the wait
        /// lasts until the init or visibility handler starts the load.
        /// </summary>
        public string FindWebFrame(string url, string frameUrlMatch)
        {
            Log.Debug("Browser: FindWebFrame - " + url + " (match: " + frameUrlMatch + ")");

            this.getFrameEvent.Set(); // Release if we have another active FindWebFrame
            this.frameUrlMatch = frameUrlMatch;
            this.foundFrameContent = null;
            this.isFrameLoading = false;
            this.isAborting = false;
            this.isShowingError = false;
            this.isLoadingUrl = false;
            this.lastErrorCode = CefErrorCode.None;

            this.url = url;
            // Reset only after the previous waiter has been released by the Set above and the
            // fields for this search are in place.
            this.getFrameEvent.Reset();
            this.InternalLoadPage();

            // Wait for the web frame to load
            this.getFrameEvent.WaitOne();

            return this.foundFrameContent;
        }

        public void ReloadPage()
        {
            // If not initialized the reload will be performed by the loading started/ended code.
            if (this.chromeBrowser.IsBrowserInitialized)
            {
                // Abort first so the current navigation is stopped and the wrapper shows Aborted
                // before the same URL is loaded again with a fresh set of flags.
                this.Abort();
                this.LoadPage(this.url, false);
            }
        }

        public void Abort()
        {
            try
            {
                Log.Debug("Browser: Abort");

                this.getFrameEvent.Set(); // Release if we have an active FindWebFrame
                this.isShowingError = false;
                // Makes FrameLoadStart ignore the about:blank navigation below and makes
                // FrameLoadEnd show Aborted.
                this.isAborting = true;
                this.lastErrorCode = CefErrorCode.None;
                this.browserUIWrapper.SetState(BrowserState.Aborted, null);

                if (this.chromeBrowser.IsBrowserInitialized)
                {
                    this.chromeBrowser.Stop();
                    // Loading about:blank replaces the page content after stopping.
                    this.chromeBrowser.Load(BlankUrl);
                }
            }
            catch (ObjectDisposedException)
            {
                // Ignore
            }
        }

        public void ShowError(string message, string caption = null)
        {
            if (this.chromeBrowser.IsBrowserInitialized)
            {
                this.chromeBrowser.Stop();
            }

            // Set after Stop so the later load events keep the error message on screen instead of
            // showing Loaded.
            this.isShowingError = true;
            this.browserUIWrapper.SetState(BrowserState.Error, message, caption);
        }

        public Task<string> GetSessionIdAsync()
        {
            // Runs the blocking GetSessionId on a separate task, so the caller can await it.
            return Task.Factory.StartNew(() => this.GetSessionId());
        }

        public async Task<object> ExecuteScriptAsync(string code)
        {
            var mainFrame = this.chromeBrowser.GetMainFrame();

            // Evaluated in the main frame; a script failure is rethrown with the message CefSharp
            // reports, otherwise the converted script result is returned.
            var result = await mainFrame.EvaluateScriptAsync(code, mainFrame.Url);

            if (!result.Success)
            {
                throw new Exception(result.Message);
            }

            return result.Result;
        }

        public bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            // Returning false lets every key continue to normal processing.
            return false;
        }

        public bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            // Shortcuts act on key up only, so holding a key does not repeat them.
            if (type == KeyType.KeyUp)
            {
                if (windowsKeyCode == (int)Keys.F12)
                {
                    if (this.isDevToolsOpen)
                    {
                        this.chromeBrowser.CloseDevTools();
                    }
                    else
                    {
                        this.chromeBrowser.ShowDevTools();
                    }

                    this.isDevToolsOpen = !this.isDevToolsOpen;
                    // F12 is reported as handled; the dev tools state is tracked only by this
                    // flag.
                    return true;
                }

                if (windowsKeyCode == (int)Keys.Add)
                {
                    // Each step of 0.2 scales by 1.2 to the power 0.2, about 3.7 %; from 100 % one
                    // press of Add gives about 104 %. The key is still passed on by the false
                    // return below.
                    this.ZoomLevel += 0.2;
                    Log.Debug($"Zoom level: {this.ZoomLevelPercent:0} % ({this.ZoomLevel})");
                }
                else if (windowsKeyCode == (int)Keys.Subtract)
                {
                    this.ZoomLevel -= 0.2;
                    Log.Debug($"Zoom level: {this.ZoomLevelPercent:0} % ({this.ZoomLevel})");
                }
            }

            return false;
        }

        private void InternalLoadPage()
        {
            // Both conditions are needed; otherwise nothing happens here and url stays pending
            // until the init or visibility handler calls this method again.
            if (this.chromeBrowser.IsBrowserInitialized && this.chromeBrowser.Visible)
            {
                this.isLoadingUrl = true;
                this.chromeBrowser.Load(this.url);
                this.browserUIWrapper.SetState(BrowserState.Loading, null);

                if (this.retrieveSessionId)
                {
                    var visitor = new CookieVisitor(this.tracker);
                    // The handler is attached before the visit starts, so a visit that completes
                    // quickly still reports to it.
                    visitor.FoundSessionId += this.Visitor_FoundSessionId;
                    Cef.GetGlobalCookieManager().VisitAllCookies(visitor);
                }
            }
        }

        /// <summary>
        /// Reset before the visit, so a Set left from an earlier visit does not end this wait
        /// early. Either a found session cookie or the end of the visit sets the event, whichever
        /// comes first.
        /// </summary>
        private string GetSessionId()
        {
            var visitor = new CookieVisitor(this.tracker);
            this.sessionEvent.Reset();
            visitor.FoundSessionId += this.Visitor_FoundSessionId;
            visitor.VisitEnded += (s, e) => this.sessionEvent.Set();

            // Waits until a session cookie is reported or the visit ends; without a visit (no
            // cookies can be read) there is nothing to wait for and no session id.
            if (Cef.GetGlobalCookieManager().VisitAllCookies(visitor))
            {
                this.sessionEvent.WaitOne();
            }

            return visitor.SessionId;
        }

        [Localizable(false)]
        private void UpdateLocalStorage()
        {
            // Writes every entry in one script, for example key token with value a'b becomes
            // window.localStorage.token = 'a\'b';. Keys are inserted as they are, values are
            // quoted and escaped. The script runs without being awaited, and failures go to the
            // tracker.
            if (this.LocalStorage.Count > 0)
            {
                var script = string.Empty;

                foreach (var item in this.LocalStorage)
                {
                    script += "window.localStorage." + item.Key + " = '" + EscapeScriptString(item.Value) + "';";
                }

                this.ExecuteScriptAsync(script).Track(this.tracker, "Update Local Storage");
            }
        }

        [Localizable(false)]
        private static string EscapeScriptString(string value)
        {
            // Backslashes are doubled first so the backslashes added for quotes and line breaks
            // are not doubled again; it's becomes it\'s. A null value stays null, which the
            // concatenation above writes as an empty string.
            return value?.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        [Localizable(false)]
        private void ThrowInitializationError()
        {
            throw new InvalidOperationException("Chromium has not been initialized, call ChromeBrowser.Init first");
        }

        private void BrowserUIWrapper_OnRefreshRequested(object sender, EventArgs e)
        {
            // A refresh before any URL was requested does nothing.
            if (!string.IsNullOrEmpty(this.url))
            {
                this.ReloadPage();
            }
        }

        private void ChromeBrowser_LoadError(object sender, LoadErrorEventArgs args)
        {
            try
            {
                // Errors of sub-frames are ignored so they do not replace the page with an error.
                if (!args.Frame.IsMain)
                {
                    return;
                }

                var message = string.Empty;

                switch (args.ErrorCode)
                {
                    case CefErrorCode.ConnectionTimedOut:
                        Log.Error($"Failed to load page: {args.FailedUrl} (timeout)");
                        message = Resources.ErrorConnectionTimeout;
                        break;

                    case CefErrorCode.CertCommonNameInvalid:
                    case CefErrorCode.CertAuthorityInvalid:
                        Log.Error($"Failed to load page: {args.FailedUrl} (certificate error)");
                        // The message includes the certificate status recorded by the wrapper for
                        // the failed request.
                        var certStatus = this.browserUIWrapper.SuppressedCertStatus;
                        message = string.Format(Resources.ErrorCertificateValidation, certStatus);
                        break;

                    // Aborted loads, such as those cut short by Stop in Abort or ShowError, return
                    // before any error state or error code is stored.
                    case CefErrorCode.Aborted:
                        Log.Debug("LoadError - Aborted");
                        return;

                    default:
                        Log.Error($"Failed to load page: {args.FailedUrl} ({args.ErrorCode} {args.ErrorText})");
                        message = string.Format(Resources.ErrorCodeMessage, args.ErrorCode);
                        break;
                }

                // Keeps later frame and loading events from overwriting the error, and records the
                // code for CefPageError.
                this.isShowingError = true;
                this.lastErrorCode = args.ErrorCode;
                this.browserUIWrapper.SetState(BrowserState.Error, message);
            }
            catch (Exception ex)
            {
                // Exceptions are reported to the tracker rather than leaving the CefSharp event.
                this.tracker.TrackException(ex);
            }
        }

        private void ChromeBrowser_IsBrowserInitializedChanged(object sender, EventArgs e)
        {
            try
            {
                // Replays a URL requested before the browser finished initializing, unless its
                // load was already issued.
                if (!string.IsNullOrEmpty(this.url) && !this.isLoadingUrl)
                {
                    this.InternalLoadPage();
                }
            }
            catch (Exception ex)
            {
                this.tracker.TrackException(ex);
            }
        }

        private void ChromeBrowser_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                // Same replay as on initialization, for a URL requested while the control was
                // hidden.
                if (!string.IsNullOrEmpty(this.url) && !this.isLoadingUrl)
                {
                    this.InternalLoadPage();
                }
            }
            catch (Exception ex)
            {
                this.tracker.TrackException(ex);
            }
        }

        private void ChromeBrowser_AddressChanged(object sender, AddressChangedEventArgs e)
        {
            try
            {
                this.OnAddressChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                this.tracker.TrackException(ex);
            }
        }

        private void ChromeBrowser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            // Loaded is shown only when Chromium has stopped loading, no main frame is mid-load
            // and no error is displayed.
            if (!e.IsLoading && !this.isFrameLoading && !this.isShowingError)
            {
                this.browserUIWrapper.SetState(BrowserState.Loaded, null);
            }
        }

        private void ChromeBrowser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            try
            {
                // Events for frames that are no longer valid are skipped.
                if (!e.Frame.IsValid)
                {
                    return;
                }

                Log.Debug($"FrameLoadStart - IsMain: {e.Frame.IsMain}, URL: {e.Url}");

                // Only user navigations of the main frame count; a client redirect does not write
                // local storage again or reset the state, and nothing counts while aborting or
                // showing an error.
                if (!this.isAborting && !this.isShowingError && e.Frame.IsMain && e.TransitionType != TransitionType.ClientRedirect)
                {
                    if (e.Url != BlankUrl)
                    {
                        this.UpdateLocalStorage();
                    }

                    this.isFrameLoading = true;
                    this.browserUIWrapper.SetState(BrowserState.Loading, null);

                    // Reapplies the cached zoom through the setter, which also clamps it.
                    this.ZoomLevel = this.zoomLevel;
                }
            }
            catch (Exception ex)
            {
                // An exception on a frame that has become invalid is dropped without tracking.
                if (!e.Frame.IsValid)
                {
                    return;
                }

                this.tracker.TrackException(ex);
            }
        }

        private void ChromeBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            try
            {
                if (!e.Frame.IsValid)
                {
                    return;
                }

                Log.Debug($"FrameLoadEnd - IsMain: {e.Frame.IsMain}, URL: {e.Url}");

                // During an abort every frame end, including the one for about:blank, keeps the
                // Aborted state.
                if (this.isAborting)
                {
                    this.browserUIWrapper.SetState(BrowserState.Aborted, null);
                }
                else if (!this.isShowingError && (this.browserUIWrapper.State == BrowserState.Loading || !e.Frame.IsMain))
                {
                    // A main-frame status of 400 or more is shown as an error; for example 502 or
                    // 504 gets the gateway explanation appended, while 404 gets only the status
                    // details.
                    if (e.Frame.IsMain && e.HttpStatusCode >= 400)
                    {
                        Log.Error($"HTTP status code {e.HttpStatusCode} returned when loading the main frame");

                        var statusCode = (HttpStatusCode)e.HttpStatusCode;
                        var message = string.Format(Resources.HttpErrorDetails, e.HttpStatusCode, statusCode);

                        if (statusCode == HttpStatusCode.BadGateway || statusCode == HttpStatusCode.GatewayTimeout)
                        {
                            message += Environment.NewLine + Resources.HttpGatewayErrorExplaination;
                        }

                        this.isShowingError = true;
                        this.browserUIWrapper.SetState(BrowserState.Error, message);
                    }

                    // The substring match runs on any frame: on the main frame while the state is
                    // still loading, on a sub-frame also once the page has loaded.
                    if (e.Url != BlankUrl && !string.IsNullOrEmpty(this.frameUrlMatch) && e.Url.Contains(this.frameUrlMatch))
                    {
                        this.TriggerWebFrameMatchAsync(e.Frame).Track(this.tracker, "Trigger web frame match");
                    }
                }
            }
            catch (Exception ex)
            {
                if (!e.Frame.IsValid)
                {
                    return;
                }

                this.tracker.TrackException(ex);
            }
            finally
            {
                // Cleared after every frame end, sub-frames included, so LoadingStateChanged can
                // report Loaded again.
                this.isFrameLoading = false;
            }
        }

        private async Task TriggerWebFrameMatchAsync(IFrame frame)
        {
            // The content is stored before the event is set, so FindWebFrame reads it once
            // released.
            this.foundFrameContent = await frame.GetTextAsync();
            this.getFrameEvent.Set();
        }

        private void Visitor_FoundSessionId(object sender, SessionIdArgs e)
        {
            try
            {
                // Releases a waiting GetSessionId before forwarding the id to subscribers of
                // FoundSessionId.
                _ = this.sessionEvent.Set();

                this.FoundSessionId?.Invoke(this, e);
            }
            catch (Exception ex)
            {
                this.tracker.TrackException(ex);
            }
        }
    }

    /// <summary>
    /// Carries the session id found by a cookie visit to FoundSessionId subscribers.
    /// </summary>
    internal class SessionIdArgs : EventArgs
    {
        public SessionIdArgs(string sessionId)
        {
            this.SessionId = sessionId;
        }

        public string SessionId { get; }
    }
}
