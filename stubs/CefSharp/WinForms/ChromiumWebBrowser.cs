// Stand-in for CefSharp.WinForms.ChromiumWebBrowser (the Chromium browser control): a plain
// WinForms control that renders nothing. Load fetches the page over HTTP(S) on a pool thread
// (PageLoad), then raises the load events on the control's thread in the browser's order:
// LoadingStateChanged(true), AddressChanged, FrameLoadStart, the frames' start and end,
// FrameLoadEnd with the HTTP status, LoadingStateChanged(false); a failed load raises LoadError
// instead of the frame events. A sub-frame's meta refresh then navigates that frame: its own
// LoadingStateChanged(true), FrameLoadStart, FrameLoadEnd, LoadingStateChanged(false). See the README.
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly Browser browser = new Browser();
        private readonly string initialAddress;
        private PageLoad currentLoad;
        private Frame mainFrame;
        private double zoomLevel;

        public ChromiumWebBrowser(string address)
        {
            initialAddress = address;
            Address = address;
            mainFrame = new Frame(address ?? string.Empty, true);
        }

        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<AddressChangedEventArgs> AddressChanged;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler IsBrowserInitializedChanged;

        public IRequestHandler RequestHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IPermissionHandler PermissionHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }

        /// <summary>
        /// Set once the control's window exists; until then nothing can be loaded.
        /// </summary>
        public bool IsBrowserInitialized { get; private set; }

        public string Address { get; private set; }

        /// <summary>
        /// Starts a navigation; one still running is aborted. May be called from any thread.
        /// </summary>
        public void Load(string url)
        {
            var load = new PageLoad(this, browser, url);
            var previous = Interlocked.Exchange(ref currentLoad, load);
            if (previous != null)
            {
                previous.Cancel();
                Post(() => RaiseAborted(previous));
            }

            Post(() => LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(browser, true)));
            Task.Run(() =>
            {
                if (load.Run())
                {
                    Post(() => Complete(load));
                }
            });
        }

        public void Stop()
        {
            var previous = Interlocked.Exchange(ref currentLoad, null);
            if (previous != null)
            {
                previous.Cancel();
                Post(() =>
                {
                    RaiseAborted(previous);
                    LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(browser, false));
                });
            }
        }

        public IFrame GetMainFrame()
        {
            return mainFrame;
        }

        /// <summary>
        /// Zoom is kept as a level (each step is a factor of 1.2); there is nothing to scale.
        /// </summary>
        public void SetZoomLevel(double level)
        {
            zoomLevel = level;
        }

        public Task<double> GetZoomLevelAsync()
        {
            return Task.FromResult(zoomLevel);
        }

        /// <summary>
        /// The stand-in has no developer tools.
        /// </summary>
        public void ShowDevTools()
        {
        }

        public void CloseDevTools()
        {
        }

        internal void ChangeAddress(string address)
        {
            Address = address;
            Post(() => AddressChanged?.Invoke(this, new AddressChangedEventArgs(browser, address)));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            Post(() =>
            {
                IsBrowserInitialized = true;
                IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
                if (!string.IsNullOrEmpty(initialAddress))
                {
                    Load(initialAddress);
                }
            });
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            var isKeyboardShortcut = false;
            KeyboardHandler?.OnPreKeyEvent(this, browser, KeyType.RawKeyDown, (int)e.KeyCode, 0, ToFlags(e), false, ref isKeyboardShortcut);
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            KeyboardHandler?.OnKeyEvent(this, browser, KeyType.KeyUp, (int)e.KeyCode, 0, ToFlags(e), false);
            base.OnKeyUp(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button == MouseButtons.Right)
            {
                ShowContextMenu(e.Location);
            }
        }

        private static CefEventFlags ToFlags(KeyEventArgs e)
        {
            return (e.Shift ? CefEventFlags.ShiftDown : 0) | (e.Control ? CefEventFlags.ControlDown : 0) | (e.Alt ? CefEventFlags.AltDown : 0);
        }

        /// <summary>
        /// The menu handler may change the default menu or show its own. Of the default commands
        /// the stand-in runs Reload; the others need a rendered page.
        /// </summary>
        private void ShowContextMenu(Point location)
        {
            var handler = MenuHandler;
            var parameters = new ContextMenuParams { XCoord = location.X, YCoord = location.Y, PageUrl = Address };
            var model = new MenuModel();
            model.AddItem(CefMenuCommand.Reload, "Reload");
            model.AddItem(CefMenuCommand.Copy, "Copy");
            model.AddItem(CefMenuCommand.Print, "Print...");

            handler?.OnBeforeContextMenu(this, browser, mainFrame, parameters, model);
            if (model.Count == 0 || (handler != null && handler.RunContextMenu(this, browser, mainFrame, parameters, model, null)))
            {
                return;
            }

            var menu = new ContextMenuStrip();
            foreach (var item in model.Items)
            {
                var command = item.Key;
                if (item.Value == null)
                {
                    menu.Items.Add(new ToolStripSeparator());
                    continue;
                }

                menu.Items.Add(item.Value, null, (s, e) =>
                {
                    var handled = handler != null && handler.OnContextMenuCommand(this, browser, mainFrame, parameters, command, CefEventFlags.None);
                    if (!handled && command == CefMenuCommand.Reload && !string.IsNullOrEmpty(Address))
                    {
                        Load(Address);
                    }
                });
            }

            menu.Closed += (s, e) => handler?.OnContextMenuDismissed(this, browser, mainFrame);
            menu.Show(this, location);
        }

        /// <summary>
        /// Raises the events of a finished load unless another load or Stop came after it.
        /// </summary>
        private void Complete(PageLoad load)
        {
            if (Interlocked.CompareExchange(ref currentLoad, null, load) != load)
            {
                return;
            }

            mainFrame = load.MainFrame;

            if (load.ErrorCode != CefErrorCode.None)
            {
                LoadError?.Invoke(this, new LoadErrorEventArgs(browser, load.MainFrame, load.ErrorCode, load.ErrorText, load.MainFrame.Url));
            }
            else
            {
                FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(browser, load.MainFrame, TransitionType.Explicit));
                foreach (var frame in load.SubFrames)
                {
                    FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(browser, frame, TransitionType.AutoSubFrame));
                    FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(browser, frame, frame.HttpStatusCode));
                }

                FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(browser, load.MainFrame, load.MainFrame.HttpStatusCode));
            }

            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(browser, false));

            foreach (var frame in load.SubFrames)
            {
                if (frame.RefreshUrl != null)
                {
                    RefreshLater(load, frame);
                }
            }
        }

        /// <summary>
        /// Follows a sub-frame's meta refresh unless another load or Stop came since its page loaded.
        /// </summary>
        private void RefreshLater(PageLoad load, Frame frame)
        {
            Task.Delay(frame.RefreshDelay).ContinueWith(delay =>
            {
                if (load.Refresh(frame))
                {
                    Post(() =>
                    {
                        if (currentLoad != null || mainFrame != load.MainFrame)
                        {
                            return;
                        }

                        LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(browser, true));
                        FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(browser, frame, TransitionType.ClientRedirect));
                        FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(browser, frame, frame.HttpStatusCode));
                        LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(browser, false));
                    });
                }
            });
        }

        private void RaiseAborted(PageLoad load)
        {
            LoadError?.Invoke(this, new LoadErrorEventArgs(browser, load.MainFrame, CefErrorCode.Aborted, "ERR_ABORTED", load.MainFrame.Url));
        }

        /// <summary>
        /// Runs the action on the control's thread, later; dropped once the control is gone.
        /// </summary>
        private void Post(Action action)
        {
            try
            {
                if (IsHandleCreated && !IsDisposed)
                {
                    BeginInvoke(action);
                }
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
