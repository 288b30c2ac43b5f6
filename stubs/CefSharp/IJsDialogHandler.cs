// Stand-in for CefSharp (the Chromium browser control): the script dialog handler. The stand-in
// runs no scripts, so it never raises a dialog. See the README.
using System;

namespace CefSharp
{
    public interface IJsDialogHandler
    {
        bool OnJSDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage);
        bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback);
        void OnResetDialogState(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnDialogClosed(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public interface IJsDialogCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(bool success, string userInput);
        void Continue(bool success);
    }
}
