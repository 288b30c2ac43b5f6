// Stand-in for CefSharp (the Chromium browser control): the base class of a browser process
// handler. See the README.
using System.Collections.Generic;

namespace CefSharp.Handler
{
    public class BrowserProcessHandler : IBrowserProcessHandler
    {
        bool IBrowserProcessHandler.OnAlreadyRunningAppRelaunch(IReadOnlyDictionary<string, string> commandLine, string currentDirectory)
        {
            return OnAlreadyRunningAppRelaunch(commandLine, currentDirectory);
        }

        /// <summary>
        /// Called when a second process starts with the same cache folder; true means handled.
        /// </summary>
        protected virtual bool OnAlreadyRunningAppRelaunch(IReadOnlyDictionary<string, string> commandLine, string currentDirectory)
        {
            return false;
        }
    }
}
