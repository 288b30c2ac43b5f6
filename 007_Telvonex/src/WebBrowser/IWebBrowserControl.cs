/*
 * Declares the browser security flags, the per-browser control contract, and the event delegate
 * through which `CookieVisitor` reports a found session id.
 */
using System;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvonex.WebBrowser
{
    /// <summary>
    /// Several names are aliases: `None` equals `Default` (0), the date-time option equals
    /// authority validation (1), and the hostname option equals common-name validation (2).
    /// `LegacyMode` (3) is both of those bits combined, so `HasFlag(LegacyMode)` is true only when
    /// both are set. `AllowFileAccessFromFileUrls` (4) is a separate bit.
    /// </summary>
    [Flags]
    public enum BrowserSecurityOptions { Default = 0, None = Default, SuppressAuthorityValidation = 1, IgnoreCertificateDateTimeErrors = SuppressAuthorityValidation, SuppressCommonNameValidation = 2, IgnoreCertificateHostnameMismatch = SuppressCommonNameValidation, LegacyMode = 3, AllowFileAccessFromFileUrls = 4 }

    internal interface IWebBrowserControl
    {
        double ZoomLevelPercent { get; set; }
        IReadOnlyDictionary<string, string> LocalStorage { get; set; }
        BrowserSecurityOptions SecurityOptions { get; set; }
        int CefPageError { get; }

        void SetUserCameraAccess(string host);
        void SetCredentials(Credentials credentials);
        void PinServerCertificate(string publicKey);
        void LoadPage(string url);
        Task<string> FindWebFrameAsync(string url, string frameUrlMatch);
        void ReloadPage();
        void Abort();
        Task<object> ExecuteScriptAsync(string code);
        /// <summary>
        /// The caption may be left out and defaults to null.
        /// </summary>
        void ShowError(string message, string caption = null);
        void ApplyTheme(bool useDarkTheme);
        void Dispose();
    }
}

namespace Telvonex.WebBrowser.Chromium
{
    internal delegate void SessionIdArgsEventHandler(object sender, SessionIdArgs e);
}
