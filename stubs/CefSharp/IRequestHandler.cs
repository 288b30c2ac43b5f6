// Stand-in for CefSharp (the Chromium browser control): the request handler and the callbacks it
// answers through. The stand-in control calls OnBeforeBrowse, GetAuthCredentials and
// OnCertificateError. See the README.
using System;
using System.Security.Cryptography.X509Certificates;

namespace CefSharp
{
    public interface IRequestHandler
    {
        /// <summary>
        /// Returning true cancels the navigation.
        /// </summary>
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
        IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling);
        bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture);
        /// <summary>
        /// Returning true means the callback is (or will be) answered; false cancels the request.
        /// </summary>
        bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback);
        /// <summary>
        /// Returning true means the callback is (or will be) answered; false cancels the request.
        /// </summary>
        bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback);
        bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback);
        void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnRenderViewReady(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status, int exitCode, string message);
    }

    public interface IResourceRequestHandler : IDisposable
    {
    }

    public interface IRequestCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(bool allow);
        void Cancel();
    }

    public interface IAuthCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(string username, string password);
        void Cancel();
    }

    public interface ISelectClientCertificateCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Select(X509Certificate2 certificate);
    }

    public interface ISslInfo
    {
        CertStatus CertStatus { get; }
        X509Certificate2 X509Certificate { get; }
    }
}
