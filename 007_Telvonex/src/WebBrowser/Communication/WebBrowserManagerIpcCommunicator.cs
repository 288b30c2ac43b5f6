/*
 * Defines the IPC channel to the browser process: a communicator typed to IWebBrowserManager and a
 * MarshalByRefObject remote object whose members forward each call to
 * Communicator.ServerImplementation. Every member except Status and Exit takes the browser id
 * returned by CreateNew, so one remote object serves all browser instances.
 */
using System;
using Telvonex.OptimizerCommon.Util.Service;

namespace Telvonex.WebBrowser.Communication
{
    using Communicator = IpcCommunicator<IWebBrowserManager, WebBrowserManagerRemoteObjectImpl>;

    /// <summary>
    /// Only fixes the generic arguments; the port string is handed unchanged to the base.
    /// </summary>
    public class WebBrowserManagerIpcCommunicator : IpcCommunicator<IWebBrowserManager, WebBrowserManagerRemoteObjectImpl>
    {
        public WebBrowserManagerIpcCommunicator(string port) : base(port)
        {
        }
    }

    /// <summary>
    /// Derives from MarshalByRefObject, so remoting clients receive a proxy and every call executes
    /// in the process hosting this object. It keeps no state of its own.
    /// </summary>
    public class WebBrowserManagerRemoteObjectImpl : MarshalByRefObject, IWebBrowserManager
    {
        public string Status => Communicator.ServerImplementation.Status;

        /// <summary>
        /// Returns the id that the other calls take to address that browser.
        /// </summary>
        public int CreateNew()
        {
            return Communicator.ServerImplementation.CreateNew();
        }

        public void Close(int id)
        {
            Communicator.ServerImplementation.Close(id);
        }

        public void Exit()
        {
            Communicator.ServerImplementation.Exit();
        }

        public double GetZoomLevelPercent(int id)
        {
            return Communicator.ServerImplementation.GetZoomLevelPercent(id);
        }

        public void SetZoomLevelPercent(int id, double value)
        {
            Communicator.ServerImplementation.SetZoomLevelPercent(id, value);
        }

        /// <summary>
        /// Values passed in or returned are marshalled by remoting between the two processes.
        /// </summary>
        public BrowserSecurityOptions GetSecurityOptions(int id) => Communicator.ServerImplementation.GetSecurityOptions(id);

        public void SetSecurityOptions(int id, BrowserSecurityOptions value)
        {
            Communicator.ServerImplementation.SetSecurityOptions(id, value);
        }

        public void SetUserCameraAccess(int id, string host)
        {
            Communicator.ServerImplementation.SetUserCameraAccess(id, host);
        }

        public System.Collections.Generic.IReadOnlyDictionary<string, string> GetLocalStorage(int id)
        {
            return Communicator.ServerImplementation.GetLocalStorage(id);
        }

        public void SetLocalStorage(int id, System.Collections.Generic.IReadOnlyDictionary<string, string> value)
        {
            Communicator.ServerImplementation.SetLocalStorage(id, value);
        }

        public void Abort(int id)
        {
            Communicator.ServerImplementation.Abort(id);
        }

        public void ApplyTheme(int id, bool useDarkTheme)
        {
            Communicator.ServerImplementation.ApplyTheme(id, useDarkTheme);
        }

        public System.Threading.Tasks.Task<object> ExecuteScriptAsync(int id, string code)
        {
            return Communicator.ServerImplementation.ExecuteScriptAsync(id, code);
        }

        public IntPtr GetWindow(int id) => Communicator.ServerImplementation.GetWindow(id);

        public void LoadPage(int id, string url) => Communicator.ServerImplementation.LoadPage(id, url);

        public string FindWebFrame(int id, string url, string frameUrlMatch) => Communicator.ServerImplementation.FindWebFrame(id, url, frameUrlMatch);

        public void ReloadPage(int id) => Communicator.ServerImplementation.ReloadPage(id);

        public void SetCredentials(int id, Credentials credentials) => Communicator.ServerImplementation.SetCredentials(id, credentials);

        public void PinServerCertificate(int id, string publicKey) => Communicator.ServerImplementation.PinServerCertificate(id, publicKey);

        public void ShowError(int id, string message, string caption = null) => Communicator.ServerImplementation.ShowError(id, message, caption);

        public int GetCefPageError(int id) => Communicator.ServerImplementation.GetCefPageError(id);
    }
}
