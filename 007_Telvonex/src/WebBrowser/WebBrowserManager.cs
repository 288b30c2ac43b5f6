/*
 * Runs in the browser process and keeps the BrowserWindow forms, one per integer id, that remote
 * WebBrowserControl instances drive by id. Calls that create, close or expose a window, as well as
 * Exit, check the calling thread and marshal themselves onto the UI thread through Invoke and the
 * SynchronizationContext that Program sets. Most other members look the window up under a lock and
 * call it on the calling thread. Status reports the pool size, and clients poll it to detect that
 * this side has stopped.
 */
using Telvonex.WebBrowser.Communication;
using Telvonex.WebBrowser.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Telvonex.WebBrowser
{
    [Localizable(false)]
    internal class WebBrowserManager : IWebBrowserManager, ISynchronizeInvoke
    {
        /// <summary>
        /// Last id handed out. It starts at zero, so the first browser gets 1.
        /// </summary>
        private int nextId;
        /// <summary>
        /// The field initialiser runs in the constructor, so the UI thread is whichever thread
        /// creates the manager; in Program that is the main thread.
        /// </summary>
        private readonly Thread mainThread = Thread.CurrentThread;
        private readonly object invokeLocker = new object();
        private readonly object poolLocker = new object();

        /// <summary>
        /// Guarded by poolLocker for lookups, adds and removes.
        /// </summary>
        private Dictionary<int, BrowserWindow> webBrowserPool = new Dictionary<int, BrowserWindow>();

        public WebBrowserManager()
        {
        }

        public string Status
        {
            get
            {
                return string.Format("Active browsers: {0}", this.webBrowserPool.Count);
            }
        }

        public SynchronizationContext SynchronizationContext { get; set; }

        public bool InvokeRequired
        {
            get
            {
                return Thread.CurrentThread.ManagedThreadId != this.mainThread.ManagedThreadId;
            }
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }

        public Object EndInvoke(IAsyncResult result)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Runs the delegate synchronously on the stored context's thread and returns its result.
        /// The lock lets only one marshalled call wait at a time.
        /// </summary>
        public object Invoke(Delegate method, object[] args)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            lock (this.invokeLocker)
            {
                object callbackData = null;

                // The closure carries the result out of the callback. The data argument is not
                // used.
                SendOrPostCallback wrapper = data =>
                {
                    callbackData = method.DynamicInvoke(args);
                };

                // Send blocks until the callback has run, so callbackData is set before it is
                // returned below.
                SynchronizationContext.Send(new SendOrPostCallback(wrapper.Invoke), method.Target);

                return callbackData;
            }
        }

        public object Invoke(Delegate method)
        {
            return Invoke(method, null);
        }

        /// <summary>
        /// An unknown or already removed id throws KeyNotFoundException.
        /// </summary>
        private BrowserWindow GetBrowser(int id)
        {
            lock (this.poolLocker)
            {
                return this.webBrowserPool[id];
            }
        }

        #region IWebBrowserManager

        public int CreateNew()
        {
            // Forms are created on the UI thread, so a call from another thread re-enters this
            // method there and unboxes the returned id.
            if (InvokeRequired)
            {
                return (int) Invoke(new Func<int>(this.CreateNew));
            }

            var webBrowser = new BrowserWindow();
            // Placed at the origin with a 1x1 size. The client reparents and resizes the window
            // afterwards.
            webBrowser.Location = new Point(0, 0);
            webBrowser.StartPosition = FormStartPosition.Manual;
            webBrowser.Size = new Size(1, 1);

            // Showing creates the form and its native window.
            webBrowser.Show();

            // Interlocked keeps ids unique without the lock. The id is added only after the form
            // exists.
            int id = Interlocked.Increment(ref this.nextId);
            lock (this.poolLocker)
            {
                webBrowserPool.Add(id, webBrowser);
            }
            return id;
        }

        public void Close(int id)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<int>(this.Close), new object[] { id });
                return;
            }

            // The form is closed before its entry is removed, so its id can still be found while
            // it closes.
            webBrowserPool[id].Close();
            lock (this.poolLocker)
            {
                webBrowserPool.Remove(id);
            }
        }

        public void Abort(int id)
        {
            this.GetBrowser(id).Abort();
        }

        public void ApplyTheme(int id, bool useDarkTheme)
        {
            this.GetBrowser(id).ApplyTheme(useDarkTheme);
        }

        public Task<object> ExecuteScriptAsync(int id, string code)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }

        public void Exit()
        {
            if (InvokeRequired)
            {
                try
                {
                    // If the UI thread can no longer run the call, the process is killed outright
                    // so that it still ends.
                    Invoke(new Action(this.Exit));
                }
                catch (InvalidAsynchronousStateException)
                {
                    //Application is shutting down or can't run
                    Process.GetCurrentProcess().Kill();
                }

                return;
            }

            // Each browser form is closed before the message loop is told to exit, which ends
            // Application.Run in Program.
            foreach (var form in this.webBrowserPool.Values)
            {
                form.Close();
            }

            Application.Exit();
        }

        public IntPtr GetWindow(int id)
        {
            if (InvokeRequired)
            {
                // Handle is read on the UI thread, so calls from other threads are marshalled and
                // the result comes back boxed.
                return (IntPtr)Invoke(new Func<int, IntPtr>(this.GetWindow), new object[] { id });
            }

            return this.webBrowserPool[id].Handle;
        }

        public double GetZoomLevelPercent(int id)
        {
            return this.GetBrowser(id).ZoomLevelPercent;
        }

        public void SetZoomLevelPercent(int id, double value)
        {
            this.GetBrowser(id).ZoomLevelPercent = value;
        }

        public IReadOnlyDictionary<string, string> GetLocalStorage(int id)
        {
            return this.GetBrowser(id).LocalStorage;
        }

        public void SetLocalStorage(int id, IReadOnlyDictionary<string, string> value)
        {
            this.GetBrowser(id).LocalStorage = value;
        }

        public BrowserSecurityOptions GetSecurityOptions(int id)
        {
            return this.GetBrowser(id).SecurityOptions;
        }

        public void SetSecurityOptions(int id, BrowserSecurityOptions value)
        {
            this.GetBrowser(id).SecurityOptions = value;
        }

        public void SetUserCameraAccess(int id, string host)
        {
            this.GetBrowser(id).SetUserCameraAccess(host);
        }

        public void LoadPage(int id, string url)
        {
            this.GetBrowser(id).LoadPage(url);
        }

        /// <summary>
        /// BrowserWindow returns an already completed task, so Result does not actually wait here.
        /// </summary>
        public string FindWebFrame(int id, string url, string frameUrlMatch)
        {
            // Synchronously wait for async call. It is assumed that this method is called from within a Task.Run method at the control level
            return this.GetBrowser(id).FindWebFrameAsync(url, frameUrlMatch).Result;
        }

        public void ReloadPage(int id)
        {
            this.GetBrowser(id).ReloadPage();
        }

        public void SetCredentials(int id, Credentials credentials)
        {
            this.GetBrowser(id).SetCredentials(credentials);
        }

        public void PinServerCertificate(int id, string publicKey)
        {
            this.GetBrowser(id).PinServerCertificate(publicKey);
        }

        public void ShowError(int id, string message, string caption)
        {
            this.GetBrowser(id).ShowError(message, caption);
        }

        public int GetCefPageError(int id)
        {
            return this.GetBrowser(id).CefPageError;
        }
        #endregion
    }
}
