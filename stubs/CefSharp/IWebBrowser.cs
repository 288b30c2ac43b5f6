// Stand-in for CefSharp (the Chromium browser control): the browser, frame and request views that
// its handlers receive. See the README.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// The browser control as handlers see it.
    /// </summary>
    public interface IWebBrowser
    {
        string Address { get; }
    }

    /// <summary>
    /// The browser instance behind a control.
    /// </summary>
    public interface IBrowser
    {
        int Identifier { get; }
    }

    /// <summary>
    /// A loaded document: the main page or one of its frames.
    /// </summary>
    public interface IFrame
    {
        bool IsValid { get; }
        bool IsMain { get; }
        string Url { get; }
        Task<string> GetTextAsync();
        Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank");
    }

    /// <summary>
    /// A request about to be sent.
    /// </summary>
    public interface IRequest
    {
        string Url { get; }
        string Method { get; }
    }

    /// <summary>
    /// Result of a script run in a frame.
    /// </summary>
    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }
}
