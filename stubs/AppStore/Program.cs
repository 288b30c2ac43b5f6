// Stand-in for the application store: serves the store of a data file until Enter or end of input. See the README.
using System;
using System.IO;
using System.Threading;

namespace Telvonex.Stubs.AppStore
{
    public static class Program
    {
        /// <summary>AppStore.exe [--data store.json] [--prefix http://127.0.0.1:18095/]</summary>
        public static int Main(string[] args)
        {
            var dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appstore", "store.json");
            var prefix = "http://127.0.0.1:18095/";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataFile = args[++i];
                }
                else if (args[i] == "--prefix" && i + 1 < args.Length)
                {
                    prefix = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("Usage: AppStore.exe [--data <store.json>] [--prefix <http://127.0.0.1:18095/>]");
                    return 1;
                }
            }

            using (var server = StoreServer.Start(prefix, dataFile))
            {
                Console.WriteLine("Application store from " + dataFile + " at " + server.Prefix);
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                new Thread(() => { Console.In.ReadLine(); stop.Set(); }) { IsBackground = true }.Start();
                stop.WaitOne();
            }
            return 0;
        }
    }
}
