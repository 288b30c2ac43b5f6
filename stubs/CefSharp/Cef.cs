// Stand-in for CefSharp (the Chromium browser control): the process-wide start and shutdown of the
// browser engine. See the README.
using System.IO;
using CefSharp.WinForms;

namespace CefSharp
{
    public static class Cef
    {
        private static FileStream cacheLock;

        /// <summary>
        /// Null before Initialize, true while the engine runs, false once it failed or shut down.
        /// </summary>
        public static bool? IsInitialized { get; private set; }

        /// <summary>
        /// Starts the engine. Only one process can use a cache folder at a time: the stand-in holds a
        /// lock on a file in it and returns false when another process already holds it.
        /// </summary>
        public static bool Initialize(CefSettings settings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            if (!string.IsNullOrEmpty(settings.CachePath))
            {
                Directory.CreateDirectory(settings.CachePath);
                var stream = new FileStream(Path.Combine(settings.CachePath, "lockfile"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

                try
                {
                    stream.Lock(0, 1);
                }
                catch (IOException)
                {
                    stream.Dispose();
                    IsInitialized = false;
                    return false;
                }

                cacheLock = stream;
            }

            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            cacheLock?.Dispose();
            cacheLock = null;
            IsInitialized = false;
        }

        public static ICookieManager GetGlobalCookieManager()
        {
            return CookieManager.Global;
        }
    }

    /// <summary>
    /// Called by the engine; the stand-in calls none of its members.
    /// </summary>
    public interface IBrowserProcessHandler
    {
        bool OnAlreadyRunningAppRelaunch(System.Collections.Generic.IReadOnlyDictionary<string, string> commandLine, string currentDirectory);
    }
}
