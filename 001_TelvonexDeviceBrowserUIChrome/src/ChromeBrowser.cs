/*
 * Hosts a Chromium browser control for showing device pages and keeps a wrapper control's Loading,
 * Loaded, Aborted and Error states in step with page loads. The constructor needs Chromium to be
 * initialized already, and it wires request, context menu, download and keyboard handlers plus the
 * wrapper. LoadPage stores the URL and resets the flags, then tries to load. The load only starts
 * once the control is both initialized and visible, so the initialized and visible change handlers
 * retry it. The isAborting, isShowingError and isLoadingUrl flags are shared between the public
 * calls and the frame events, and they decide which state the wrapper shows. Session ids are read
 * from cookies by cookie visitors and passed on through FoundSessionId.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Newtonsoft.Json;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.UI;

namespace Telvonex.DeviceBrowser.UI.Chrome
{
    internal class ChromeBrowser : IDisposable, IKeyboardHandler, ISupportTheme
    {
        /// <summary>
        /// The engine control; every load, stop and script call goes through it.
        /// </summary>
        ChromiumWebBrowser chromeBrowser;
        /// <summary>
        /// Created before the download handler because the download handler is given this same
        /// instance.
        /// </summary>
        RequestHandler requestHandler;
        /// <summary>
        /// The control that callers actually place on screen; it also draws the state overlays and
        /// raises refresh requests.
        /// </summary>
        BrowserUIWrapper browserUIWrapper;

        private string url;
        /// <summary>
        /// Set only when InternalLoadPage really calls Load, and reset by LoadPage; it keeps the
        /// initialized and visible handlers from loading the same URL twice.
        /// </summary>
        private bool isLoadingUrl;
        /// <summary>
        /// Set by Abort and cleared only by LoadPage; while it is set, FrameLoadStart shows nothing
        /// and FrameLoadEnd shows Aborted.
        /// </summary>
        private bool isAborting;
        /// <summary>
        /// Set by ShowError and cleared by LoadPage or Abort; while it is set, frame events don't
        /// replace the error with Loading or Loaded.
        /// </summary>
        private bool isShowingError;
        /// <summary>
        /// When true, each real load also starts a cookie visit that reports session ids.
        /// </summary>
        private bool retrieveSessionId;
        //Used to accept the SessionId
        private AutoResetEvent sessionEvent = new AutoResetEvent(false);

        public ChromeBrowser()
        {
            requestHandler = new RequestHandler();

            // Cef.Initialize must have been called before any ChromiumWebBrowser is created.
            // http://cefsharp.github.io/api/45.0.0/html/M_CefSharp_Cef_Initialize.htm
            if (!Cef.IsInitialized)
            {
                throw new Exception("Chromium has not been initialized");
            }

            // Created with an empty address, so nothing is fetched until LoadPage supplies a URL.
            chromeBrowser = new ChromiumWebBrowser(String.Empty);
            chromeBrowser.RequestHandler = requestHandler;
            chromeBrowser.MenuHandler = new ContextMenuHandler(this);
            chromeBrowser.LoadError += ChromeBrowser_LoadError;
            chromeBrowser.FrameLoadStart += ChromeBrowser_FrameLoadStart;
            chromeBrowser.FrameLoadEnd += ChromeBrowser_FrameLoadEnd;
            chromeBrowser.IsBrowserInitializedChanged += ChromeBrowser_IsBrowserInitializedChanged;
            chromeBrowser.VisibleChanged += ChromeBrowser_VisibleChanged;
            chromeBrowser.AddressChanged += ChromeBrowser_AddressChanged;

            // Goes through the property setter, so the engine sends key events to OnKeyEvent
            // below.
            KeyboardHandler = this;

            DownloadHandler downloadHandler = new DownloadHandler(requestHandler);
            chromeBrowser.DownloadHandler = downloadHandler;

            // The wrapper takes the engine control as its content; its refresh request ends in
            // ReloadPage.
            browserUIWrapper = new BrowserUIWrapper(chromeBrowser);
            browserUIWrapper.OnRefreshRequested += new EventHandler(BrowserUIWrapper_OnRefreshRequested);
        }

        public event SessionIdArgsEventHandler FoundSessionId;
        public event EventHandler OnAddressChanged;

        public string Address
        {
            get { return chromeBrowser.Address; }
        }

        public IDictionary<string, string> LocalStorage { get; set; }

        public IKeyboardHandler KeyboardHandler
        {
            get { return chromeBrowser.KeyboardHandler; }
            set { chromeBrowser.KeyboardHandler = value; }
        }

        public void Dispose()
        {
            sessionEvent.Dispose();
            browserUIWrapper.Dispose();
            chromeBrowser.Dispose();
        }

        public void ApplyTheme(Theme theme)
        {
            browserUIWrapper.ApplyTheme(theme);
        }

        public Control GetUserControl()
        {
            return browserUIWrapper;
        }

        public void SetCredentials(Device device)
        {
            requestHandler.SetCredentials(device.UserName, device.Password);
        }

        /// <summary>
        /// Clears all three flags first, so events from the new load aren't handled as leftovers of
        /// an earlier abort or error. If the control isn't ready yet, the URL stays stored and the
        /// load happens later from the initialized or visible handler.
        /// </summary>
        public void LoadPage(string url, bool retrieveSessionId = false)
        {
            isAborting = false;
            isShowingError = false;
            isLoadingUrl = false;

            this.url = url;
            this.retrieveSessionId = retrieveSessionId;

            InternalLoadPage();
        }

        /// <summary>
        /// Does nothing until the control is initialized. It calls LoadPage without the session
        /// flag, so a reload always turns session-id retrieval off. For example, LoadPage(u, true)
        /// followed by ReloadPage reloads u but starts no cookie visit.
        /// </summary>
        public void ReloadPage()
        {
            if (chromeBrowser.IsBrowserInitialized)
            {
                Abort();
                LoadPage(url);
            }
        }

        /// <summary>
        /// Stops the current load and navigates to about:blank. The frame-end event for that blank
        /// page arrives while isAborting is still set, so the wrapper shows Aborted.
        /// </summary>
        public void Abort()
        {
            isShowingError = false;
            isAborting = true;

            if (chromeBrowser.IsBrowserInitialized)
            {
                chromeBrowser.Stop();
                chromeBrowser.Load("about:blank");
            }
        }

        /// <summary>
        /// The error state is set even when the control isn't initialized; only the Stop call
        /// depends on initialization.
        /// </summary>
        public void ShowError(string message, string caption = null)
        {
            if (chromeBrowser.IsBrowserInitialized)
            {
                chromeBrowser.Stop();
            }

            isShowingError = true;
            browserUIWrapper.SetState(BrowserState.Error, message, caption);
        }

        /// <summary>
        /// Runs on a pool thread because GetSessionId blocks until a session cookie is found or the
        /// cookie visit ends.
        /// </summary>
        public Task<string> GetSessionIdAsync()
        {
            return Task<string>.Factory.StartNew(() =>
            {
                return GetSessionId();
            });
        }

        /// <summary>
        /// Runs the script in the main frame at that frame's URL. A failed evaluation is raised as
        /// an Exception carrying the engine's message, which the awaiting caller observes.
        /// </summary>
        public async Task<object> ExecuteScriptAsync(string code)
        {
            IFrame frame = chromeBrowser.GetMainFrame();
            JavascriptResponse response = await frame.EvaluateScriptAsync(code, frame.Url);

            if (!response.Success)
            {
                throw new Exception(response.Message);
            }

            return response.Result;
        }

        /// <summary>
        /// Returning false lets every key reach the page with no pre-handling.
        /// </summary>
        public bool OnPreKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            return false;
        }

        /// <summary>
        /// Only the key-up of F12 is handled; it toggles dev tools and returns true to mark the key
        /// as consumed. Every other key returns false, so the engine handles it normally.
        /// </summary>
        public bool OnKeyEvent(IWebBrowser browserControl, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            if (type == KeyType.KeyUp)
            {
                //F12
                if (windowsKeyCode == 123)
                {
                    //showdevtools
                    if (devToolsOpen)
                    {
                        chromeBrowser.CloseDevTools();
                    }
                    else
                    {
                        chromeBrowser.ShowDevTools();
                    }

                    devToolsOpen = !devToolsOpen;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tracks only the dev tools toggles made through F12 here.
        /// </summary>
        private bool devToolsOpen = false;

        /// <summary>
        /// When the control isn't both initialized and visible, this does nothing and isLoadingUrl
        /// stays false, which is what lets the change handlers call it again later.
        /// </summary>
        private void InternalLoadPage()
        {
            if (chromeBrowser.IsBrowserInitialized && chromeBrowser.Visible)
            {
                isLoadingUrl = true;
                chromeBrowser.Load(url);

                if (retrieveSessionId)
                {
                    var visitor = new CookieVisitor();

                    // Session ids that this visitor finds go to Visitor_FoundSessionId and from
                    // there to FoundSessionId subscribers.
                    visitor.FoundSessionId += Visitor_FoundSessionId;
                    Cef.GetGlobalCookieManager().VisitAllCookies(visitor);
                }
            }
        }

        /// <summary>
        /// Blocks until its own visitor reports a session-id or its visit ends; without such a cookie
        /// it returns null. Only this visitor releases it.
        /// </summary>
        private string GetSessionId()
        {
            var visitor = new CookieVisitor();
            // Released by whichever comes first, the first session id this visitor finds or the
            // end of its visit. The returned SessionId is whatever the visitor holds at that
            // moment.
            var found = new ManualResetEventSlim(false);

            visitor.FoundSessionId += Visitor_FoundSessionId;
            visitor.FoundSessionId += (s, args) => found.Set();
            visitor.VisitEnded += (s, args) => found.Set();

            //Wait for a Signal, if a visit started (none does when no cookies can be read)
            if (Cef.GetGlobalCookieManager().VisitAllCookies(visitor))
            {
                found.Wait();
            }

            return visitor.SessionId;
        }

        /// <summary>
        /// Builds one script with one assignment for each entry. Keys and values are
        /// JSON-serialized, so quotes and backslashes arrive escaped, and a null value is written
        /// as an empty string. For example, key a with value x"y becomes window.localStorage["a"] =
        /// "x\"y";. An empty dictionary sends no script.
        /// </summary>
        private void UpdateLocalStorage()
        {
            if (LocalStorage.Count > 0)
            {
                var scriptString = string.Empty;

                foreach (var item in LocalStorage)
                {
                    scriptString += "window.localStorage[" + JsonConvert.SerializeObject(item.Key) + "] = " + JsonConvert.SerializeObject(item.Value ?? string.Empty) + ";";
                }

                // Not awaited; a failed script is reported through Track and does not stop the
                // page load.
                ExecuteScriptAsync(scriptString).Track(Tracker.Instance, "Update Local Storage");
            }
        }

        private void BrowserUIWrapper_OnRefreshRequested(object sender, EventArgs e)
        {
            // Ignored until a URL has been given to LoadPage.
            if (!String.IsNullOrEmpty(url))
            {
                ReloadPage();
            }
        }

        /// <summary>
        /// Errors in subframes are ignored. Aborted loads are only logged and leave the wrapper's
        /// state alone. Every other main-frame error puts the wrapper into the Error state.
        /// </summary>
        private void ChromeBrowser_LoadError(object sender, LoadErrorEventArgs args)
        {
            try
            {
                if (!args.Frame.IsMain)
                {
                    return;
                }

                //The `args.ErrorCode` enum can be found here: https://cs.chromium.org/chromium/src/net/base/net_error_list.h
                //`-3` aborted
                //`-118` couldn't contact devices

                //Don't display an error for aborted loads
                if (args.ErrorCode == CefErrorCode.Aborted)
                {
                    Log.Debug("LoadError - Aborted");
                }
                else
                {
                    Log.Error("Failed to load page: {0} ({1} {2})", args.FailedUrl, args.ErrorCode, args.ErrorText);

                    // The enum value is formatted by name. Only a timeout is replaced with
                    // friendlier text; any other code is shown as Error code: followed by that
                    // name.
                    var errorMessage = $"Error code: {args.ErrorCode}";

                    //Update the Error Message
                    if (args.ErrorCode == CefErrorCode.ConnectionTimedOut)
                    {
                        errorMessage = "Sorry, it wasn't possible to reach the device at the moment.";
                    }

                    browserUIWrapper.SetState(BrowserState.Error, errorMessage);
                }

            }
            catch (Exception e)
            {
                // Exceptions here are tracked rather than rethrown, so they don't escape into the
                // engine's event dispatch; the other handlers follow the same pattern.
                Tracker.Instance.TrackException(e);
            }
        }

        /// <summary>
        /// Together with the visible handler, this is the retry path for a LoadPage call that came
        /// before the control was ready.
        /// </summary>
        private void ChromeBrowser_IsBrowserInitializedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(url) && !isLoadingUrl)
                {
                    InternalLoadPage();
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void ChromeBrowser_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (!String.IsNullOrEmpty(url) && !isLoadingUrl)
                {
                    InternalLoadPage();
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void ChromeBrowser_AddressChanged(object sender, AddressChangedEventArgs e)
        {
            try
            {
                // Raised without the new address; subscribers read it from Address.
                if (OnAddressChanged != null)
                {
                    OnAddressChanged(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void ChromeBrowser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            Log.Debug("FrameLoadStart - IsMain: {0}, URL: {1}", e.Frame.IsMain, e.Url);

            // Skipped while aborting or showing an error, so the blank page loaded by Abort never
            // shows Loading.
            if (!isAborting && !isShowingError)
            {
                // Client redirects are skipped, so a redirect inside one navigation doesn't write
                // local storage again or reset the state.
                if (e.Frame.IsMain && e.TransitionType != TransitionType.ClientRedirect)
                {
                    if (e.Url != "about:blank")
                    {
                        UpdateLocalStorage();
                    }

                    browserUIWrapper.SetState(BrowserState.Loading);
                }
            }
        }

        /// <summary>
        /// Fires for every frame, not just the main one. Loaded is set only from Loading and never
        /// for about:blank, so the blank page from Abort doesn't count as loaded.
        /// </summary>
        private void ChromeBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            Log.Debug("FrameLoadEnd - IsMain: {0}, URL: {1}", e.Frame.IsMain, e.Url);

            try
            {
                if (isAborting)
                {
                    browserUIWrapper.SetState(BrowserState.Aborted);
                }
                else if (!isShowingError && browserUIWrapper.State == BrowserState.Loading)
                {
                    if (e.Url != "about:blank")
                    {
                        browserUIWrapper.SetState(BrowserState.Loaded);
                    }
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        //
        //Callback
        //Found the SessionId
        //
        private void Visitor_FoundSessionId(object sender, SessionIdArgs e)
        {
            try
            {
                // Signaled before raising the event so the signal is given even if a handler
                // throws.
                sessionEvent.Set();

                if (FoundSessionId != null)
                {
                    FoundSessionId(this, e);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }
    }
}
