// Stand-in for CefSharp (the Chromium browser control): the engine settings given to
// Cef.Initialize. The stand-in uses CachePath; the others are kept as given. See the README.
using System.Collections.Generic;

namespace CefSharp.WinForms
{
    public class CefSettings
    {
        public string CachePath { get; set; }
        public bool PersistSessionCookies { get; set; }
        public int RemoteDebuggingPort { get; set; }
        public string BrowserSubprocessPath { get; set; }
        public CommandLineArgDictionary CefCommandLineArgs { get; } = new CommandLineArgDictionary();
    }

    /// <summary>
    /// Engine command line switches, with or without a value.
    /// </summary>
    public class CommandLineArgDictionary : Dictionary<string, string>
    {
        public void Add(string key)
        {
            Add(key, string.Empty);
        }
    }
}
