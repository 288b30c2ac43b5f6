// Stand-in for CefSharp (the Chromium browser control): the context menu handler and the menu it
// fills. The stand-in control shows the menu on a right click. See the README.
using System;

namespace CefSharp
{
    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);
        /// <summary>
        /// Returning false lets the browser show the menu itself.
        /// </summary>
        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface IContextMenuParams
    {
        int XCoord { get; }
        int YCoord { get; }
        string PageUrl { get; }
    }

    public interface IMenuModel
    {
        int Count { get; }
        bool Clear();
        bool AddItem(CefMenuCommand commandId, string label);
        bool AddSeparator();
    }

    public interface IRunContextMenuCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(CefMenuCommand commandId, CefEventFlags eventFlags);
        void Cancel();
    }
}
