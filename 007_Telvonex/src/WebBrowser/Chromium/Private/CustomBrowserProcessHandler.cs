/*
 * Returning true reports an already-running-app relaunch to CefSharp as handled by the
 * application, so its default relaunch behaviour does not run.
 */
namespace Telvonex.WebBrowser.Chromium.Private
{
    using System.Collections.Generic;

    using CefSharp;
    using CefSharp.Handler;

    internal class CustomBrowserProcessHandler : BrowserProcessHandler
    {
        protected override bool OnAlreadyRunningAppRelaunch(
            IReadOnlyDictionary<string, string> commandLine,
            string currentDirectory)
        {
            return true;
        }
    }
}
