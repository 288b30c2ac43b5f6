// Stand-in for CefSharp (the Chromium browser control): the stand-in's own implementations of the
// browser, frame, request, certificate and callback views it hands to handlers. See the README.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace CefSharp
{
    internal class Browser : IBrowser
    {
        private static int lastIdentifier;

        public int Identifier { get; } = Interlocked.Increment(ref lastIdentifier);
    }

    /// <summary>
    /// A fetched document with its text, as the page shows it.
    /// </summary>
    internal class Frame : IFrame
    {
        public Frame(string url, bool isMain, int httpStatusCode = 0, string text = "")
        {
            Url = url;
            IsMain = isMain;
            HttpStatusCode = httpStatusCode;
            Text = text ?? string.Empty;
        }

        public bool IsValid => true;
        public bool IsMain { get; }
        public string Url { get; set; }
        public int HttpStatusCode { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Where the frame's meta refresh leads and when; null when it has none.
        /// </summary>
        public string RefreshUrl { get; set; }
        public TimeSpan RefreshDelay { get; set; }

        public Task<string> GetTextAsync()
        {
            return Task.FromResult(Text);
        }

        /// <summary>
        /// The stand-in has no script engine: every script fails.
        /// </summary>
        public Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank")
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "Scripts are not run by the CefSharp stand-in" });
        }
    }

    internal class Request : IRequest
    {
        public Request(string url)
        {
            Url = url;
        }

        public string Url { get; }
        public string Method => "GET";
    }

    internal class SslInfo : ISslInfo
    {
        public SslInfo(CertStatus certStatus, X509Certificate2 certificate)
        {
            CertStatus = certStatus;
            X509Certificate = certificate;
        }

        public CertStatus CertStatus { get; }
        public X509Certificate2 X509Certificate { get; }
    }

    /// <summary>
    /// Answer of a handler, given now or later from any thread; disposing without an answer cancels.
    /// </summary>
    internal class Callback<T> : IDisposable where T : class
    {
        private readonly TaskCompletionSource<T> answer = new TaskCompletionSource<T>();

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
            answer.TrySetResult(null);
        }

        public void Cancel()
        {
            answer.TrySetResult(null);
        }

        /// <summary>
        /// Waits for the answer; null means cancelled.
        /// </summary>
        public T Wait(CancellationToken cancellationToken)
        {
            answer.Task.Wait(cancellationToken);
            return answer.Task.Result;
        }

        protected void Answer(T value)
        {
            answer.TrySetResult(value);
        }
    }

    internal class RequestCallback : Callback<object>, IRequestCallback
    {
        public void Continue(bool allow)
        {
            Answer(allow);
        }
    }

    internal class AuthCallback : Callback<System.Net.NetworkCredential>, IAuthCallback
    {
        public void Continue(string username, string password)
        {
            Answer(new System.Net.NetworkCredential(username, password));
        }
    }

    internal class MenuModel : IMenuModel
    {
        public List<KeyValuePair<CefMenuCommand, string>> Items { get; } = new List<KeyValuePair<CefMenuCommand, string>>();

        public int Count => Items.Count;

        public bool Clear()
        {
            Items.Clear();
            return true;
        }

        public bool AddItem(CefMenuCommand commandId, string label)
        {
            Items.Add(new KeyValuePair<CefMenuCommand, string>(commandId, label));
            return true;
        }

        /// <summary>
        /// A separator is kept as an item without a command.
        /// </summary>
        public bool AddSeparator()
        {
            Items.Add(new KeyValuePair<CefMenuCommand, string>(CefMenuCommand.NotFound, null));
            return true;
        }
    }

    internal class ContextMenuParams : IContextMenuParams
    {
        public int XCoord { get; set; }
        public int YCoord { get; set; }
        public string PageUrl { get; set; }
    }
}
