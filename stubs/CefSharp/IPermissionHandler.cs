// Stand-in for CefSharp (the Chromium browser control): the permission handler. The stand-in runs
// no page scripts, so no page asks for a camera or microphone. See the README.
using System;

namespace CefSharp
{
    public interface IPermissionHandler
    {
        bool OnRequestMediaAccessPermission(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string requestingOrigin, MediaAccessPermissionType requestedPermissions, IMediaAccessCallback callback);
        bool OnShowPermissionPrompt(IWebBrowser chromiumWebBrowser, IBrowser browser, ulong promptId, string requestingOrigin, PermissionRequestType requestedPermissions, IPermissionPromptCallback callback);
        void OnDismissPermissionPrompt(IWebBrowser chromiumWebBrowser, IBrowser browser, ulong promptId, PermissionRequestResult result);
    }

    public interface IMediaAccessCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(MediaAccessPermissionType allowedPermissions);
        void Cancel();
    }

    public interface IPermissionPromptCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(PermissionRequestResult result);
    }
}
